/*
 * A test scheduled as an event. It maps its JSON start date, optional finish date and duration
 * onto the base class's ScheduledAt, EndTime, Duration and ParticipateInterval. Its type is read
 * and written as an integer in the TestType family through ScheduleTypeConverter, and the teacher
 * and comment come from test-specific JSON names. Those derived values are marked JsonIgnore, so
 * only the raw date fields are serialized. Stub builds a sample test with given timing, fixed
 * attachments and five text questions.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;

using Campus.API.V2.RestClient.Custom;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class TestData : ScheduleEventData, IScheduleEventInterval, ILessonRelated, ICommentAttachmentInfo
    {
        [JsonIgnore]
        public override DateTimeOffset ScheduledAt => this.ScheduledDate;

        /// <summary>
        /// FinishDate wins when present. Otherwise the end is start plus TestDuration, and with
        /// neither it equals the start. Example: start 10:00 with a 45-minute duration gives 10:45;
        /// a finish date of 11:00 gives 11:00 whatever the duration.
        /// </summary>
        [JsonIgnore]
        public override DateTimeOffset EndTime => this.FinishDate ?? (this.ScheduledAt + (this.TestDuration ?? default));

        /// <summary>
        /// Always non-null, because it is derived from EndTime. It can be negative when FinishDate
        /// is earlier than ScheduledDate, and it can differ from TestDuration when a finish date is
        /// set.
        /// </summary>
        [JsonIgnore]
        public override TimeSpan? Duration => this.EndTime.Subtract(this.ScheduledAt);

        /// <summary>
        /// Unlike Duration, this is the raw duration field and stays null when the JSON has none.
        /// </summary>
        [JsonIgnore]
        public override TimeSpan? ParticipateInterval => this.TestDuration;

        [JsonPropertyName("scheduledDate")]
        public DateTimeOffset ScheduledDate { get; set; }

        [JsonPropertyName("finishDate")]
        public DateTimeOffset? FinishDate { get; set; }

        [JsonPropertyName("duration")]
        public TimeSpan? TestDuration { get; set; }

        /// <summary>
        /// The type is stored as an integer read into the TestType family, so a test of TestType 1
        /// round-trips as 1.
        /// </summary>
        [JsonPropertyName("type")]
        [JsonConverter(typeof(ScheduleTypeConverter<TestType>))]
        public override ScheduleType Type { get; set; }

        /// <summary>
        /// The teacher id comes from "createdByTeacherId" in JSON.
        /// </summary>
        [JsonPropertyName("createdByTeacherId")]
        public override Guid TeacherId { get; set; }

        /// <summary>
        /// Here "teacherComment" is a plain string, while AppliedTestQuestion maps the same JSON
        /// name to a CommentAttachmentsInfo object.
        /// </summary>
        [JsonPropertyName("teacherComment")]
        public string? Comment { get; set; }

        public ExtendedFileInfo[]? Attachments { get; set; }

        public TestQuestion[]? Questions { get; set; }

        [JsonPropertyName("location")]
        public override string? Location { get; set; }

        public Guid? LessonId { get; set; }

        public LessonData? Lesson { get; set; }

        /// <summary>
        /// FinishDate is left unset, so the sample's EndTime is startTime plus duration. Comment
        /// reuses the new Id, and the questions all use Attachment answers.
        /// </summary>
        public static TestData Stub(
            DateTimeOffset startTime,
            TimeSpan duration)
        {
            var id = Guid.NewGuid();

            return new()
                   {
                       Id             = id,
                       ScheduledDate  = startTime,
                       TestDuration   = duration,
                       Type           = ScheduleType.From<TestType>(1),
                       TeacherId      = Guid.NewGuid(),
                       LessonId       = Guid.NewGuid(),
                       Comment        = id.ToString(),
                       Attachments    = new []
                                        {
                                            new ExtendedFileInfo
                                            {
                                                Id                 = Guid.Parse("91e90b04-1c67-4c4e-9f2e-5d4d46b10574"),
                                                ContentType        = "application/pdf",
                                                OriginalFilename   = "Design Patterns Overview.pdf",
                                                OriginalExtension  = ".pdf",
                                                UploadUtc          = DateTimeOffset.FromUnixTimeMilliseconds(1628701147749L),
                                                OwnerId            = Guid.Parse("2807a158-9c0e-48c4-acbe-f184cf52a916")
                                            },
                                            new ExtendedFileInfo
                                            {
                                                Id                 = Guid.Parse("21a88736-e872-46ef-8653-651cfc281ae5"),
                                                ContentType        = "application/pdf",
                                                OriginalFilename   = "342215765-regular-expressions-cheat-sheet-pdf.pdf",
                                                OriginalExtension  = ".pdf",
                                                UploadUtc          = DateTimeOffset.FromUnixTimeMilliseconds(1628702868770L),
                                                OwnerId            = Guid.Parse("2807a158-9c0e-48c4-acbe-f184cf52a916"),
                                                Hash               = "10609281340250577234"
                                            }
                                        },
                       Questions      = Enumerable.Range(0, 5)
                                                  .Select(_ => TestQuestion.Random(questionType: TestQuestionType.Text, answerType: TestAnswerType.Attachment))
                                                  .ToArray()
                   };
        }
    }
}
