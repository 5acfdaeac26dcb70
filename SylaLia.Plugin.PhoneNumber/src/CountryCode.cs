/*
 * Holds one country's dialing data, read from JSON, and formats phone numbers against it. Setting
 * DialCode fills the derived DialCodeStr and DialCodeMasked. FullMask joins the dial code with the
 * country mask, or with a twelve-slot default. PhoneToMask reduces input to digits, walks that
 * template copying digits into X slots, and cuts the result at the first unfilled slot.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using Campus.Common.SharedHelpers.Models.Selectable;


namespace SylaLia.Plugin.PhoneNumber
{
    public class CountryCode : ISelectableItem
    {
        private const string DefaultMask = "XXXXXXXXXXXX";
        private const char MaskChar = 'X';

        private string _phoneMask;
        private int? _dialCode;

        /// <summary>
        /// Код страни, ISO 3166-1 alpha-2
        /// </summary>
        [JsonPropertyName("code")]
        public string Code { get; set; }

        /// <summary>
        /// Назва країни англійською мовою, синоніми, якщо присутні, через кому
        /// </summary>
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("mask")]
        public string Mask
        {
            get => _phoneMask;
            // Blank masks are stored as null so IsDefaultMask and the fallback in FullMask agree;
            // others are upper-cased so a lowercase x still counts as a slot.
            set => _phoneMask = string.IsNullOrWhiteSpace(value) ? null : value.ToUpper();
        }
        
        /// <summary>
        /// Код виклику з даної країни (цифровий код, без +)
        /// </summary>
        [JsonPropertyName("dialCode")]
        public int? DialCode
        {
            set
            {
                // DialCodeStr must be set before PhoneToMask runs, because FullMask reads it; the
                // masked form uses whatever Mask is set at that moment. Example: 380 with no mask
                // gives "+380", and a null code gives null.
                DialCodeStr = $"{value}";
                DialCodeMasked = PhoneToMask(DialCodeStr, true);
                _dialCode = value;
            }
        }

        /// <summary>
        /// Телефонні префікси
        /// </summary>
        [JsonPropertyName("prefixes")]
        public int[] Prefixes { get; set; }

        /// <summary>
        /// Repesent flag with unicode char
        /// https://unicode-table.com/en
        /// </summary>
        [JsonPropertyName("flag")]
        public string Flag { get; set; }
        
        [JsonIgnore]
        public string DialCodeStr { get; private set; }
        [JsonIgnore]
        public string DialCodeMasked { get; private set; }
        [JsonIgnore]
        public string Value => "(+" + DialCodeStr + ") " + Name;
        /// <summary>
        /// Example: dial code 44 and no mask give "+44 XXXXXXXXXXXX"; with an empty dial code the
        /// Trim leaves "+XXXXXXXXXXXX".
        /// </summary>
        [JsonIgnore]
        public string FullMask => "+" + $"{DialCodeStr} {Mask ?? DefaultMask}".Trim();
        [JsonIgnore]
        public bool IsDefaultMask => string.IsNullOrWhiteSpace(Mask);
        [JsonIgnore]
        public bool IsDefault { get; internal set; }
        [JsonIgnore]
        public int Priority { get; internal set; }

        public override string ToString() => Value;

        /// <summary>
        /// Convert raw phone number to maskded string
        /// </summary>
        /// <param name="value">untyped phone, example 123456789012</param>
        /// <param name="isClear">if true will be not parse value, used for country code mask</param>
        /// <returns>masked phone number, example: +123 (45) XXX-XX-XX</returns>
        public string PhoneToMask(string value, bool isClear = false)
        {

            value = isClear ? value : GetClearNumber(value);

            var mask = FullMask;

            // A custom mask gets four extra slots so digits beyond its length still appear instead
            // of being dropped.
            if (!string.IsNullOrWhiteSpace(Mask) && Mask != DefaultMask)
                mask += " XXXX";

            if (string.IsNullOrWhiteSpace(value)) 
                return null;

            var i = 0;

            // A leading international "00" is replaced by "+" so the value lines up with the start
            // of the template.
            value = value.StartsWith("00") ? value.Substring(2) : value;
            value = "+" + value;

            var maskedValue = new StringBuilder(mask);

            var clearLength = value.Length;
            // Backtick padding keeps value[j] in range, and a backtick reached at value[i] means
            // all input has been placed.
            var countryCodeLength = mask.Length - value.Length;


            if (countryCodeLength > 0)
            {
                for (var j = 0; j < countryCodeLength; j++)
                {
                    value += "`";
                }
            }

            // j walks the template and i the input. At an X slot the next input char is written.
            // Where the input char at position j equals the template char (the "+" and the dial
            // code), it is consumed unchanged, and other template chars are skipped. Example: 380
            // with mask "(XX) XXX-XX-XX" and input 380501234567 gives "+380 (50) 123-45-67".
            for (var j = 0; j < mask.Length; j++)
            {
                if (value[i] == '`') break;

                if (mask[j] == MaskChar && value[j] != mask[j])
                {
                    maskedValue[j] = value[i++];
                    clearLength -= 1;
                }
                else if (value[j] == mask[j])
                {
                    i++;
                    clearLength -= 1;
                }
                
                if (clearLength <= 0) break;
            }

            var strMask = maskedValue.ToString();

            // Cutting at the first X drops unfilled slots and the separators after them, so input
            // 3805012 gives "+380 (50) 12".
            var index = strMask.IndexOf(MaskChar);

            if (!string.IsNullOrWhiteSpace(strMask) && index > 0)
                strMask = strMask.Substring(0, index);

            // trim and return
            return strMask.TrimEnd(' ');
        }
 
        internal static string GetClearNumber(string phoneNumber)
        {
            // Null input, or input with no digits, gives null, which makes PhoneToMask return
            // null.
            var arr = phoneNumber?.Where(char.IsDigit).ToArray();
            
            return arr != null && arr.Any() 
                ? new string(arr) 
                : null;
        }
    }
}
