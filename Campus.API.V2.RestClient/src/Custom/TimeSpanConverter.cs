/*
 * Reads a TimeSpan from a JSON string, a number of milliseconds, a Duration object or null, and
 * always writes it as a constant-format ("c") string. A value read as a number therefore comes
 * back as a string. For example, 90000 is read as 1 minute 30 seconds and written as "00:01:30".
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

using Campus.API.V2.RestClient.DTOs;

namespace Campus.API.V2.RestClient.Custom
{
    public class TimeSpanConverter : JsonConverter<TimeSpan>
    {
        public override TimeSpan Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return reader.TokenType switch
                   {
                       JsonTokenType.String => TimeSpan.Parse(reader.GetString(), CultureInfo.InvariantCulture),
                       JsonTokenType.StartObject => TimeSpan.FromMilliseconds(JsonSerializer.Deserialize<Duration>(ref reader, options).TotalMilliseconds),
                       JsonTokenType.Number => TimeSpan.FromMilliseconds(reader.GetInt64()),
                       JsonTokenType.Null => TimeSpan.Zero,
                       _ => throw new JsonException($"Undefined JsonTokenType for TimeSpan-like property - {reader.TokenType}")
                   };
        }

        public override void Write(Utf8JsonWriter writer, TimeSpan value, JsonSerializerOptions options)
            => writer.WriteStringValue(value.ToString("c")!);
    }
}
