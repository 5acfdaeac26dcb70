/*
 * Carries an API error message and code; the JSON "Code" number is stored raw and also mapped onto
 * the ErrorCodes enum.
 */
using System;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs
{
    public class ErrorInfo
    {
        private int _codeValue;

        public string Message { get; set; }

        [JsonPropertyName("Code")]
        public int? CodeValue
        {
            get => _codeValue;
            set
            {
                _codeValue = value ?? 0;
                // A number that ErrorCodes does not define, e.g. 9999, leaves CodeValue at 9999
                // but sets Code to default(ErrorCodes); null stores 0 and maps 0 the same way.
                Code = Enum.IsDefined(typeof(ErrorCodes), _codeValue) ? (ErrorCodes) _codeValue : default(ErrorCodes);
            }
        }

        [JsonIgnore]
        public ErrorCodes Code { get; private set; }

        public override string ToString() => $"{nameof(ErrorInfo)}: {nameof(Code)} - {Code}{Environment.NewLine}{Message}";
    }
}
