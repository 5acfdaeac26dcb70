// Stand-in for the Campus API V2 server: the wire shapes (what the SylaLia V2 REST client reads and sends),
// the seed file's shapes and the JSON conventions (camelCase, integer enums, Unix-ms dates, "c" TimeSpans).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CampusApi;

// ---- enums, as integers on the wire ----
public enum RoleType { Unknown = 0, Teacher = 1, Student = 2, Parent = 3, Admin = 4, SuperAdmin = 5 }
public enum EventKind { Unknown = 0, Lesson = 1, Test = 2, Homework = 3 }
public enum GradeType { Unknown = 0, Percent = 1, Uspgs = 2, Usgpas = 3, Ipgs = 4, CommentOnly = 5 }
public enum QuestionStatus { Unknown = -1, Intact = 0, Visited = 1, Active = 2, Answered = 3, AutoCheckNotValid = 4, NotValidByTeacher = 5, AutoCheckValid = 6, ValidByTeacher = 7 }
public enum AnswerType { Unknown = 0, SingleSelect = 1, MultipleSelect = 2, Text = 3, Attachment = 4, Voice = 5, Photo = 6, Puzzle = 7 }
public enum CheckStatus { Pending = 0, AutoChecked = 1, CheckedByTeacher = 2, Invalid = 3, Redo = 4 }
public enum HomeworkStatus { Unknown = 0, Submitted = 1, CheckedByTeacher = 2, MustReDo = 3, Discarded = 4 }

/// <summary>The client's ErrorCodes values that this server sends.</summary>
public static class Codes
{
    public const int RequestNotMultipart = -1100, SmsCodeNotFound = -1103, SmsCodeIncorrect = -1104, EntityNotFound = -1106,
        ValidationFailed = -1108, FieldMissing = -1109, AccessDenied = -1110, StringIsEmpty = -1112, InvalidRequestParams = -1114,
        UserBlocked = -1201, UserDoesntExist = -1202, InvalidRole = -1203, Unauthorized = -1204, StudentNotFound = -1205,
        FormDoesntContainFile = -1403, FileNotFound = -1404, TestInvalidQuestionId = -1606, TestInvalidAnswerOptionId = -1607,
        TestNotStartedYet = -1608, TestAlreadyOver = -1609, TestAlreadySubmitted = -1610, TestHasWrongType = -1612,
        HomeworkIsAlreadyChecked = -1701;
}

/// <summary>An error the server answers with: a non-2xx status and {"ok":false,"error":{message,code}}.</summary>
public class ApiException(int status, int code, string message) : Exception(message)
{
    public int Status { get; } = status;
    public int Code { get; } = code;
    public static ApiException NotFound(string what) => new(404, Codes.EntityNotFound, $"{what} not found");
    public static ApiException Bad(int code, string message) => new(400, code, message);
}

public record ErrorBody(string Message, int Code);
public record Envelope(bool Ok, object Data = null, ErrorBody Error = null);

// ---- wire shapes ----
public record FileDto(Guid Id, string OriginalFilename, string OriginalExtension, Guid OwnerId, string ContentType, string Hash,
    int FileSize, string StoragePath, DateTimeOffset UploadedAt);

public record UserDto(Guid Id, string FirstName, string LastName, bool IsActive, DateTimeOffset? PasswordChangeTime,
    DateTimeOffset? BirthDate, int? Gender, string Email, string Phone, FileDto Avatar);

/// <summary>TeacherParticipantData / ParticipantData: a User plus userId (same as id) and roleId.</summary>
public record ParticipantDto(Guid Id, Guid UserId, Guid RoleId, string FirstName, string LastName, bool IsActive,
    DateTimeOffset? BirthDate, int? Gender, string Email, string Phone, FileDto Avatar);

public record RoleDto(Guid Id, Guid UserId, RoleType RoleType, Guid OrganizationId);
public record RoleRefDto(Guid Id, Guid UserId);
public record AvailableRolesDto(RoleDto[] Admins, RoleDto[] SuperAdmins, RoleDto[] Students, RoleDto[] Teachers, RoleDto[] Parents);
public record CourseDto(Guid Id, int Type, DateTimeOffset StartTime, DateTimeOffset EndTime, Guid SubjectId, Guid TimeframeId);
public record StudentDto(Guid Id, Guid UserId, RoleType RoleType, Guid OrganizationId, OrganizationDto Organization,
    GroupDto[] Groups, CourseDto[] Courses, RoleRefDto[] Parents);
public record ParentDto(Guid Id, Guid UserId, RoleType RoleType, Guid OrganizationId, RoleRefDto[] Students);
public record OrganizationDto(Guid Id, string Name, string Address, Guid? ParentOrganization, string Email);
public record SubjectDto(Guid Id, string Name, int Level, Guid[] GroupIds, Guid[] TeacherIds);
public record GroupDto(Guid Id, string Name, int Level, string ManagerId, string OrganizationId);
public record GroupParticipantsDto(Guid GroupId, ParticipantDto Manager, ParticipantDto[] Students, ParticipantDto[] Teachers);
public record TokenDto(string Token);
public record ExtendedTokenDto(string Token, AvailableRolesDto AvailableRoles);
public record CodeLengthDto(int CodeLength);

public record LessonDto(Guid Id, string Name, Guid SubjectId, Guid GroupId, SubjectDto Subject, GroupDto Group, string Details,
    GradeType GradeType, int Type, int VcsType, DateTimeOffset StartTime, TimeSpan? Duration, bool IsExtra, Guid TeacherId,
    string Link, string Location, string Comment, FileDto[] Attachments);

public record AnswerOptionDto(Guid Id, string Name, bool? IsValid, string Text, string[] Formulas, Guid QuestionId);
public record QuestionDto(Guid Id, string Name, int QuestionType, AnswerType AnswerType, string Description, int MaxPoints,
    string[] Formulas, bool AllAnswersRequired, AnswerOptionDto[] TestAnswerOptions, FileDto[] Attachments);

public record TestDto(Guid Id, string Name, Guid SubjectId, Guid GroupId, SubjectDto Subject, GroupDto Group, string Details,
    GradeType GradeType, int Type, DateTimeOffset ScheduledDate, DateTimeOffset? FinishDate, TimeSpan? Duration,
    Guid CreatedByTeacherId, string TeacherComment, FileDto[] Attachments, QuestionDto[] Questions, string Location,
    Guid? LessonId, LessonDto Lesson);

/// <summary>HomeworkData: "title" and "name" bind to one property on the client, so both carry the same text.</summary>
public record HomeworkDto(Guid Id, string Name, string Title, Guid SubjectId, Guid GroupId, SubjectDto Subject, GroupDto Group,
    string Details, GradeType GradeType, int Type, DateTimeOffset StartTime, DateTimeOffset Deadline, Guid CreatedByTeacherId,
    Guid? ParentHomeworkId, string TeacherComment, FileDto[] Attachments, string Location, Guid? LessonId, LessonDto Lesson);

public record ScheduleDto(LessonDto[] Lessons, TestDto[] Tests, HomeworkDto[] Homeworks, Guid[] DeletedEntries);
public record IntervalDto(Guid Id, string Name, DateTimeOffset StartTime, DateTimeOffset EndTime);
public record IntervalsDto(IntervalDto[] Lessons, IntervalDto[] Tests, IntervalDto[] Homeworks);

public record GradeDto(Guid Id, string Name, GradeType Type, bool IsPublished, string Grade, double Mark, string Comment,
    Guid EntityId, Guid StudentId);
/// <summary>EventGradeData: GradeData with id as "gradeId" and comment as "gradeComment".</summary>
public record EventGradeDto(Guid GradeId, string Name, GradeType Type, bool IsPublished, string Grade, double Mark,
    string GradeComment, Guid EntityId, Guid StudentId, string SubjectName, EventKind EventType, int EventSubType,
    Guid? TeacherId, string TeacherName, string EventName, DateTimeOffset BeginTime, DateTimeOffset EndTime,
    Guid AppliedEventId, Guid EventId);
public record SubjectGradesDto(Guid SubjectId, string SubjectName, EventGradeDto[] AppliedEventsGrades);
public record StudentGradesDto(Guid StudentId, SubjectGradesDto[] SubjectGrades);
public record EventAverageDto(double? Avg, EventKind EventType);
public record AverageDto(Guid Id, string Name, double Avg, EventAverageDto[] EventAverages);
public record CommentAttachmentsDto(string Comment, FileDto[] Attachments);

public record AppliedQuestionDto(Guid Id, string Name, int Points, QuestionStatus Status, Guid AppliedTestId, QuestionDto Question,
    string Text, string[] Formulas, AnswerOptionDto[] AppliedTestAnswerOptions, CommentAttachmentsDto TeacherComment,
    FileDto[] Attachments);
/// <summary>AppliedTest; without questions it is the TestPastEvent of listTestResultsForSelf.</summary>
public record AppliedTestDto(Guid Id, string Name, Guid? CheckedById, Guid StudentId, Guid TestId, DateTimeOffset CompletedAt,
    DateTimeOffset SubmittedAt, TimeSpan TimeSpent, int TestTrackerCheckStatus, CheckStatus TestCheckStatus,
    AppliedQuestionDto[] AppliedTestQuestions, CommentAttachmentsDto TeacherComment, FileDto[] Attachments, GradeDto Grade);
public record AppliedHomeworkDto(Guid Id, string Name, Guid? CheckedById, Guid StudentId, Guid HomeworkId, DateTimeOffset CompletedAt,
    DateTimeOffset SubmittedAt, TimeSpan TimeSpent, HomeworkStatus Status, Guid SubmittedById, string StudentComment,
    CommentAttachmentsDto TeacherComment, FileDto[] Attachments, GradeDto Grade, GradeDto[] Grades);
public record LessonResultDto(Guid StudentId, string FirstName, string LastName, Guid GroupId, string GroupName, GradeDto[] Grades,
    bool Attendance, string TeacherComment, FileDto[] Attachments);
public record GradeAndTestDto(GradeDto Grade, AppliedTestDto AppliedTest);
public record GradeAndHomeworkDto(GradeDto Grade, AppliedHomeworkDto Homework);
public record GradeAndLessonDto(GradeDto Grade, LessonDto Lesson);
public record SubmitTestResponseDto(Guid Id, string Name);

// ---- what the app sends ----
public class SubtypeFilter { public int[] SubTypes { get; set; } }
public class BoundaryRequest
{
    public SubtypeFilter LessonFilter { get; set; }
    public SubtypeFilter HomeworkFilter { get; set; }
    public SubtypeFilter TestFilter { get; set; }
    public Guid[] Teachers { get; set; }
    public Guid[] Subjects { get; set; }
    public long Date { get; set; }
    public bool Forward { get; set; }
    public int Limit { get; set; }
}
public class SubmitAnswer
{
    public Guid QuestionId { get; set; }
    public QuestionStatus Status { get; set; }
    public Guid[] SelectedAnswers { get; set; }
    public string Text { get; set; }
    public Guid[] Attachments { get; set; }
}
public class SubmitTestRequest
{
    public Guid TestId { get; set; }
    public DateTimeOffset? JoinedAt { get; set; }
    public DateTimeOffset? CompletedAt { get; set; }
    public SubmitAnswer[] TestAnswers { get; set; }
}
public class SubmitHomeworkRequest
{
    public Guid HomeworkId { get; set; }
    public string StudentComment { get; set; }
    public Guid[] Attachments { get; set; }
}
public class StudentGradesRequest
{
    public Guid[] StudentIds { get; set; }
    public Guid[] SubjectIds { get; set; }
    public DateTimeOffset? StartPeriod { get; set; }
    public DateTimeOffset? EndPeriod { get; set; }
}
public class UpdateUserRequest
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public DateTimeOffset? BirthDate { get; set; }
    public int? Gender { get; set; }
}
public class FileDataRequest
{
    public string OriginalFilename { get; set; }
    public string OriginalExtension { get; set; }
    public string ContentType { get; set; }
    public byte[] Bytes { get; set; }
}
/// <summary>The tracker hub's "StudentAppMessage" payload; metadata is itself a JSON string (or "").</summary>
public record TrackerRequest(Guid TestId, string Metadata, int EventType);

// ---- the seed file (seed.json). Times are "HH:mm" on the day `day` days from today, or "now", "now+HH:mm", "now-HH:mm". ----
public class Seed
{
    public SeedOrganization Organization { get; set; }
    public List<SeedUser> Users { get; set; } = new();
    public List<SeedGroup> Groups { get; set; } = new();
    public List<SeedSubject> Subjects { get; set; } = new();
    public List<SeedFile> Files { get; set; } = new();
    public List<SeedSlot> Timetable { get; set; } = new();
    public int TimetableDays { get; set; } = 7;
    public List<SeedLesson> Lessons { get; set; } = new();
    public List<SeedTest> Tests { get; set; } = new();
    public List<SeedHomework> Homeworks { get; set; } = new();
    public List<SeedTestResult> TestResults { get; set; } = new();
    public List<SeedHomeworkSubmission> HomeworkSubmissions { get; set; } = new();
    public List<SeedGrade> Grades { get; set; } = new();
}
public class SeedOrganization { public Guid Id { get; set; } public string Name { get; set; } public string Address { get; set; } public string Email { get; set; } }
public class SeedRole { public Guid Id { get; set; } public RoleType RoleType { get; set; } }
public class SeedUser
{
    public Guid Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
    public int? Gender { get; set; }
    public string BirthDate { get; set; }
    public bool IsActive { get; set; } = true;
    public Guid? AvatarFileId { get; set; }
    public List<SeedRole> Roles { get; set; } = new();
    public List<Guid> ChildRoleIds { get; set; } = new();
}
public class SeedGroup { public Guid Id { get; set; } public string Name { get; set; } public int Level { get; set; } public Guid? ManagerRoleId { get; set; } public List<Guid> StudentRoleIds { get; set; } = new(); }
public class SeedSubject { public Guid Id { get; set; } public string Name { get; set; } public int Level { get; set; } public List<Guid> GroupIds { get; set; } = new(); public List<Guid> TeacherRoleIds { get; set; } = new(); }
public class SeedFile { public Guid Id { get; set; } public string Name { get; set; } public string ContentType { get; set; } public string Text { get; set; } public string Base64 { get; set; } public string PdfText { get; set; } public string Png { get; set; } public double? M4aSeconds { get; set; } }
public class SeedEventBase
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public Guid SubjectId { get; set; }
    public Guid GroupId { get; set; }
    public Guid TeacherRoleId { get; set; }
    public int Type { get; set; }
    public int Day { get; set; }
    public string Time { get; set; }
    public string Details { get; set; }
    public GradeType GradeType { get; set; } = GradeType.Percent;
    public string Location { get; set; }
    public List<Guid> Attachments { get; set; } = new();
}
public class SeedSlot : SeedEventBase { public string Key { get; set; } public int[] Weekdays { get; set; } public string Duration { get; set; } = "00:45:00"; public int VcsType { get; set; } public string Link { get; set; } }
public class SeedLesson : SeedEventBase { public string Duration { get; set; } = "00:45:00"; public int VcsType { get; set; } public string Link { get; set; } public bool IsExtra { get; set; } public string Comment { get; set; } }
public class SeedOption { public Guid Id { get; set; } public string Name { get; set; } public string Text { get; set; } public bool IsValid { get; set; } }
public class SeedQuestion
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public int QuestionType { get; set; } = 1;
    public AnswerType AnswerType { get; set; }
    public string Description { get; set; }
    public int MaxPoints { get; set; }
    public string[] Formulas { get; set; }
    public bool AllAnswersRequired { get; set; }
    public List<SeedOption> Options { get; set; } = new();
    public List<Guid> Attachments { get; set; } = new();
}
public class SeedTest : SeedEventBase
{
    public string Duration { get; set; }
    public int? FinishDay { get; set; }
    public string FinishTime { get; set; }
    public string TeacherComment { get; set; }
    public Guid? LessonId { get; set; }
    public List<SeedQuestion> Questions { get; set; } = new();
}
public class SeedHomework : SeedEventBase
{
    public int DeadlineDay { get; set; }
    public string DeadlineTime { get; set; }
    public Guid? ParentId { get; set; }
    public string TeacherComment { get; set; }
    public Guid? LessonId { get; set; }
}
public class SeedAnswer { public Guid QuestionId { get; set; } public List<Guid> Selected { get; set; } public string Text { get; set; } public List<Guid> Attachments { get; set; } }
public class SeedTestResult
{
    public Guid Id { get; set; }
    public Guid TestId { get; set; }
    public Guid StudentRoleId { get; set; }
    public string SpentTime { get; set; } = "00:20:00";
    public List<SeedAnswer> Answers { get; set; } = new();
    /// <summary>The teacher's check after the automatic one: points per question id, a comment and the grade text.</summary>
    public Dictionary<Guid, int> TeacherPoints { get; set; }
    public string TeacherComment { get; set; }
    public string Grade { get; set; }
}
public class SeedHomeworkSubmission
{
    public Guid Id { get; set; }
    public Guid HomeworkId { get; set; }
    public Guid StudentRoleId { get; set; }
    public int Day { get; set; }
    public string Time { get; set; }
    public string Comment { get; set; }
    public List<Guid> Attachments { get; set; } = new();
    public HomeworkStatus Status { get; set; } = HomeworkStatus.Submitted;
    public string TeacherComment { get; set; }
    public double? Mark { get; set; }
    public string Grade { get; set; }
}
public class SeedGrade
{
    public Guid Id { get; set; }
    public Guid LessonId { get; set; }
    public Guid StudentRoleId { get; set; }
    public double Mark { get; set; }
    public string Grade { get; set; }
    public string Comment { get; set; }
    public List<Guid> Attachments { get; set; } = new();
}

// ---- JSON conventions ----
public static class Json
{
    public static void Apply(JsonSerializerOptions o)
    {
        o.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
        o.PropertyNameCaseInsensitive = true;
        o.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
        o.NumberHandling = JsonNumberHandling.AllowReadingFromString;
        o.Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        o.Converters.Add(new UnixMsOffsetConverter());
        o.Converters.Add(new UnixMsDateTimeConverter());
        o.Converters.Add(new TimeSpanTextConverter());
    }

    public static readonly JsonSerializerOptions Options = Create();
    static JsonSerializerOptions Create() { var o = new JsonSerializerOptions(); Apply(o); return o; }

    /// <summary>A time from a query string or body: Unix ms (number or digits) or ISO-8601.</summary>
    public static DateTimeOffset? ParseTime(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var ms)) return DateTimeOffset.FromUnixTimeMilliseconds(ms);
        if (DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d)) return d;
        throw ApiException.Bad(Codes.InvalidRequestParams, $"'{s}' is not a time (Unix ms or ISO-8601)");
    }

    static DateTimeOffset ReadTime(ref Utf8JsonReader r) => r.TokenType switch
    {
        JsonTokenType.Number => DateTimeOffset.FromUnixTimeMilliseconds(r.GetInt64()),
        JsonTokenType.String => ParseTime(r.GetString()) ?? throw new JsonException("empty time"),
        _ => throw new JsonException("a time must be Unix ms or an ISO-8601 string"),
    };

    class UnixMsOffsetConverter : JsonConverter<DateTimeOffset>
    {
        public override DateTimeOffset Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => ReadTime(ref r);
        public override void Write(Utf8JsonWriter w, DateTimeOffset v, JsonSerializerOptions o) => w.WriteNumberValue(v.ToUnixTimeMilliseconds());
    }
    class UnixMsDateTimeConverter : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => ReadTime(ref r).UtcDateTime;
        public override void Write(Utf8JsonWriter w, DateTime v, JsonSerializerOptions o) => w.WriteNumberValue(new DateTimeOffset(v.ToUniversalTime()).ToUnixTimeMilliseconds());
    }
    class TimeSpanTextConverter : JsonConverter<TimeSpan>
    {
        public override TimeSpan Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o)
        {
            switch (r.TokenType)
            {
                case JsonTokenType.String: return TimeSpan.Parse(r.GetString(), CultureInfo.InvariantCulture);
                case JsonTokenType.Number: return TimeSpan.FromMilliseconds(r.GetDouble());
                case JsonTokenType.Null: return TimeSpan.Zero;
                case JsonTokenType.StartObject:
                    using (var doc = JsonDocument.ParseValue(ref r))
                        foreach (var p in doc.RootElement.EnumerateObject())
                            if (p.Name.Equals("totalMilliseconds", StringComparison.OrdinalIgnoreCase)) return TimeSpan.FromMilliseconds(p.Value.GetDouble());
                    return TimeSpan.Zero;
                default: throw new JsonException("a TimeSpan must be \"c\" text, ms or {totalMilliseconds}");
            }
        }
        public override void Write(Utf8JsonWriter w, TimeSpan v, JsonSerializerOptions o) => w.WriteStringValue(v.ToString("c", CultureInfo.InvariantCulture));
    }
}
