/*
 * Converts DateTime to and from milliseconds since the Unix epoch. Reading accepts a JSON number,
 * a numeric string, or, failing that, a date string the reader can parse; anything else throws.
 * Writing always emits a number. Example: 86400000 reads as 1970-01-02 00:00 UTC.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using static System.Convert;

namespace Campus.API.V2.RestClient.Custom
{
    public class UnixDateTimeConverter : JsonConverter<DateTime>
    {
        /// <summary>
        /// The epoch has UTC kind, so values read from milliseconds come back as UTC.
        /// </summary>
        public static readonly DateTime epoch = new(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.String:
                {
                    if (!long.TryParse(reader.GetString(), out var unix))
                    {
                        if (reader.TryGetDateTime(out var dt))
                        {
                            // A date string keeps the kind and offset handling of
                            // Utf8JsonReader.TryGetDateTime, not the UTC form used for numbers.
                            return dt;
                        }

                        throw new JsonException();
                    }

                    return epoch.AddMilliseconds(unix);
                }
                case JsonTokenType.Number:
                    return epoch.AddMilliseconds(reader.GetInt64());
                default:
                    throw new JsonException();
            }
        }

        /// <summary>
        /// Local and Unspecified values are shifted to UTC before subtracting. Convert.ToInt64
        /// rounds fractional milliseconds to the nearest even number, so 1.5 ms becomes 2 and 2.5
        /// ms also becomes 2.
        /// </summary>
        internal static long ToUnixTimeMs(DateTime dateTime)
            => ToInt64((dateTime.ToUniversalTime() - epoch).TotalMilliseconds);

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
            => writer.WriteNumberValue(ToUnixTimeMs(value));
    }
}
