/*
 * Loads the country table from an embedded JSON resource and picks the country whose dial code,
 * and prefix where given, begins a phone number. GetCountries narrows the candidates. GetCountry
 * chooses among them by a preferred country or by Priority, falling back to Default.
 * GetMaskedNumber then formats the number with that country's mask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Helpers;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace SylaLia.Plugin.PhoneNumber
{
    public class PhoneNumberUtil
    {
        readonly bool _hasCodes;

        public PhoneNumberUtil(string[] priorityCodes = null)
        {
            
            CountriesCodes = GetPhoneCountries();

            // Listed ISO codes get Priority 1 and all others 0, which GetCountry uses to rank
            // candidates.
            if (priorityCodes.NotNullAndAny())
                foreach (var country in CountriesCodes)
                    country.Priority = priorityCodes.Contains(country.Code) ? 1 : 0;
                
            // A missing or unreadable resource leaves CountriesCodes null, and this flag makes
            // GetCountries return null instead of scanning it.
            _hasCodes = CountriesCodes?.Length > 0;
            
            // With no dial code its template is "+XXXXXXXXXXXX", so it just puts "+" before up to
            // twelve digits.
            Default = new CountryCode
            {
                Code       = string.Empty,
                Name       = "Default",
                Mask       = null,
                DialCode   = null,
                Flag       = "🏳",
                Prefixes   = null,
                IsDefault = true,
            };
        }

        public CountryCode[] CountriesCodes { get; }
        public CountryCode Default { get; }

        public char MaskChar => 'X';
        public string GetClearNumber(string phoneNumber)
        {
            return CountryCode.GetClearNumber(phoneNumber);
        } 

        public string GetMaskedNumber(string phoneNumber, CountryCode preferred = null)
        {
            return GetCountry(phoneNumber, preferred)?.PhoneToMask(phoneNumber);
        }
        
        public CountryCode GetCountry(string phoneNumber, CountryCode preferred = null, bool isClear = false)
        {
            var founded = GetCountries(phoneNumber, isClear)?.ToArray();

            // Contains compares references, so preferred only wins when it is one of the
            // CountriesCodes instances; OrderByDescending is stable, so equal priorities keep
            // GetCountries order.
            var foundedCountryCode = (preferred != null && founded != null && founded.Contains(preferred)
                                   ? preferred 
                                   : founded?.OrderByDescending(c => c.Priority).FirstOrDefault());

            return foundedCountryCode ?? this.Default;
        }
        
        public IEnumerable<CountryCode> GetCountries(string phoneNumber, bool isClear = false)
        {
            phoneNumber = (isClear ? phoneNumber : GetClearNumber(phoneNumber));

            if (string.IsNullOrWhiteSpace(phoneNumber) || _hasCodes == false)
                return null;
            
            var foundedCountryCodes = CountriesCodes
                                      .Where(item => phoneNumber.StartsWith(item.DialCodeStr))
                                      .ToArray();
            
            // One match, or several where none defines prefixes, needs no further narrowing.
            if (foundedCountryCodes.Length <= 1 || foundedCountryCodes.Any(a => a.Prefixes?.Length > 0) == false)
            {
                return foundedCountryCodes;
            }

            // The prefix search runs over every country, not only the dial-code matches. Example:
            // dial code 1 with prefix 204 matches a number starting 1204.
            var countryList = CountriesCodes
                              .Where(item    => item.Prefixes?.Any(sub => phoneNumber
                                                                          .StartsWith($"{item.DialCodeStr}{sub}")) == true);
            
            if (countryList == null || !countryList.Any())
            {
                // Countries without prefixes come first, since false sorts before true.
                return foundedCountryCodes.OrderBy(a => a.Prefixes?.Length > 0);
            }
            
            return countryList;
        }

        public bool NumberIsValid(string number, string numberMasked = null, string fullMask = null)
        {
            if (string.IsNullOrWhiteSpace(number))
                return false;

            // With both given, the masked form must be at least as long as the full mask;
            // otherwise the raw string needs seven characters.
            if (string.IsNullOrWhiteSpace(numberMasked) == false && string.IsNullOrWhiteSpace(fullMask) == false)
                return numberMasked.Length >= fullMask.Length;

            return number.Length >= 7;
        }

        CountryCode[] GetPhoneCountries()
        {
            try
            {
                var content = EmbeddedResourceProvider.LoadTextFile("phoneCountries.json", typeof(PhoneNumberUtil));
                return !string.IsNullOrWhiteSpace(content) ? JsonSerializer.Deserialize<CountryCode[]>(content) : null;
            }
            catch (Exception)
            {
                // Any load or parse failure yields null, the same as an empty resource.
                return null;
            }
        }
    }
}
