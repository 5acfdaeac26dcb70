/*
 * Converts DateTimeOffset to and from milliseconds since the Unix epoch. It accepts a JSON number
 * or numeric string, and falls back to a date string the reader can parse. It always writes a
 * number, so a date-string input comes back as milliseconds. Values read from milliseconds have a
 * zero offset.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.Custom
{
    public class UnixDateTimeOffsetConverter : JsonConverter<DateTimeOffset>
    {
        public override DateTimeOffset Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.String:
                {
                    if (!long.TryParse(reader.GetString(), out var unix))
                    {
                        if (reader.TryGetDateTimeOffset(out var dt))
                        {
                            return dt;
                        }

                        throw new JsonException();
                    }

                    // FromUnixTimeMilliseconds throws ArgumentOutOfRangeException when the number
                    // falls outside the range DateTimeOffset can hold.
                    return DateTimeOffset.FromUnixTimeMilliseconds(unix);
                }
                case JsonTokenType.Number:
                    return DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64());
                default:
                    throw new JsonException();
            }
        }

        public override void Write(Utf8JsonWriter writer, DateTimeOffset value, JsonSerializerOptions options)
            => writer.WriteNumberValue(value.ToUnixTimeMilliseconds());
    }
}
