/*
 * Converts a ScheduleType to and from a plain JSON integer. The type argument T picks the enum
 * family the number is read into, through ScheduleType.From<T>. On writing, the value's
 * ScheduleEventType alone decides which enum it is cast through, so T plays no part there.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient.Custom
{
    public class ScheduleTypeConverter<T> : JsonConverter<ScheduleType>
        where T : struct
    {
        public override ScheduleType Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Both 2 and "2" read to the same value. Non-numeric strings, null, booleans and
            // objects throw JsonException.
            return reader.TokenType switch
                   {
                       JsonTokenType.String => int.TryParse(reader.GetString(), out var val) ? ScheduleType.From<T>(val) : throw new JsonException(),
                       JsonTokenType.Number => ScheduleType.From<T>(reader.GetInt32()),
                       _ => throw new JsonException()
                   };
        }

        public override void Write(Utf8JsonWriter writer, ScheduleType value, JsonSerializerOptions options)
        {
            // An event type other than Lesson, Test or Homework is written as 0.
            var val = value.ScheduleEventType switch
                      {
                          ScheduleEventType.Lesson => (int)(LessonType)value,
                          ScheduleEventType.Test => (int)(TestType)value,
                          ScheduleEventType.Homework => (int)(HomeworkType)value,
                          _ => default
                      };

            writer.WriteNumberValue(val);
        }
    }
}
