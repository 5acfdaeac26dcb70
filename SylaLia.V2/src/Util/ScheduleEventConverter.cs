/*
 * Reads a ScheduleEventData JSON object as a TestData, LessonData or HomeworkData, chosen by its
 * integer type property, and writes any event by its runtime type. A copy of the reader steps
 * through the object until that property is found or the object closes. The real reader has not
 * moved, so it can then deserialize the whole object from its start. Objects whose type is missing
 * or is not one of the three are skipped and yield null.
 */
using System;
using Campus.API.V2.RestClient.DTOs.Schedule;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SylaLia.V2.Util
{
    // https://docs.microsoft.com/en-us/dotnet/standard/serialization/system-text-json-polymorphism
    public class ScheduleEventConverter : JsonConverter<ScheduleEventData>
    {
        public override ScheduleEventData Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            var readerClone = reader;
            var type = ScheduleEventType.Unknown;
            var storedDepth = readerClone.CurrentDepth;
            // The loop ends as soon as a type other than Unknown is read, or at the EndObject
            // whose depth matches the start depth, which closes this object rather than a nested
            // one.
            while (type == ScheduleEventType.Unknown && !IsFinished(storedDepth, ref readerClone))
            {
                readerClone.Read();
                // we are interesting only in a moment when we meet a property and its type equals concrete type
                if (readerClone.TokenType == JsonTokenType.PropertyName)
                {
                    if (readerClone.GetString()?.Equals(nameof(TestData.Type),
                            StringComparison.OrdinalIgnoreCase) ?? false)
                    {
                        // Moves from the property name to its value; GetInt32 needs a numeric
                        // token there.
                        readerClone.Read();
                        type = (ScheduleEventType)readerClone.GetInt32();
                    }
                }
            }

            return type switch
            {
                ScheduleEventType.Test => JsonSerializer.Deserialize<TestData>(ref reader, options),
                ScheduleEventType.Lesson => JsonSerializer.Deserialize<LessonData>(ref reader, options),
                ScheduleEventType.Homework => JsonSerializer.Deserialize<HomeworkData>(ref reader, options),
                _ => SkipValue(ref reader)
            };
        }

        /// <summary>
        /// Skip moves the real reader past the whole object, so reading goes on after it even
        /// though no event is built.
        /// </summary>
        private static ScheduleEventData SkipValue(ref Utf8JsonReader reader)
        {
            reader.Skip();
            return null;
        }

        public override void Write(Utf8JsonWriter writer,
            ScheduleEventData value,
            JsonSerializerOptions options)
        {
            // The value's runtime type is passed, so the members of the concrete event type are
            // written.
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }

        private bool IsFinished(int storedDepth, ref Utf8JsonReader reader)
        {
            return reader.TokenType == JsonTokenType.EndObject && reader.CurrentDepth == storedDepth;
        }
    }
}
