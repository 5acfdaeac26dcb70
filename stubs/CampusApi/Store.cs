// Stand-in for the Campus API V2 server: the in-memory store. It is filled from seed.json (dates placed relative to
// today), keeps what the app sends (uploads, answers, submissions, profile changes) and computes every reply from it.
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace CampusApi;

/// <summary>Who is calling, as the token says.</summary>
public record Caller(Guid UserId, Guid? RoleId, string TokenType);

public class Store
{
    // ---- records ----
    public class UserRec
    {
        public Guid Id; public string FirstName, LastName, Phone, Email; public int? Gender; public DateTimeOffset? BirthDate;
        public bool IsActive; public Guid? AvatarFileId; public DateTimeOffset? PasswordChangeTime;
    }
    public class RoleRec { public Guid Id, UserId; public RoleType Type; public List<Guid> ChildRoleIds = new(); }
    public class FileRec { public FileDto Info; public byte[] Bytes; }
    public class LessonRec
    {
        public Guid Id, SubjectId, GroupId, TeacherRoleId; public string Name, Details, Link, Location, Comment;
        public int Type, VcsType; public bool IsExtra; public DateTimeOffset Start; public TimeSpan Duration;
        public GradeType GradeType; public List<Guid> Attachments = new();
        public DateTimeOffset End => Start + Duration;
    }
    public class TestRec
    {
        public Guid Id, SubjectId, GroupId, TeacherRoleId; public Guid? LessonId; public string Name, Details, Location, TeacherComment;
        public int Type; public DateTimeOffset Start; public DateTimeOffset? Finish; public TimeSpan? Duration;
        public GradeType GradeType; public List<Guid> Attachments = new(); public List<SeedQuestion> Questions = new();
        public DateTimeOffset End => Finish ?? Start + (Duration ?? TimeSpan.Zero);
    }
    public class HomeworkRec
    {
        public Guid Id, SubjectId, GroupId, TeacherRoleId; public Guid? ParentId, LessonId; public string Title, Details, Location, TeacherComment;
        public int Type; public DateTimeOffset Start, Deadline; public GradeType GradeType; public List<Guid> Attachments = new();
    }
    public class AppliedQuestionRec { public Guid Id, QuestionId; public QuestionStatus Status; public int Points; public Guid[] Selected; public string Text; public Guid[] Attachments; }
    public class AppliedTestRec
    {
        public Guid Id, TestId, StudentRoleId; public Guid? CheckedBy; public DateTimeOffset Submitted, Completed; public TimeSpan Spent;
        public CheckStatus Status; public string TeacherComment; public List<AppliedQuestionRec> Questions = new();
    }
    public class AppliedHomeworkRec
    {
        public Guid Id, HomeworkId, StudentRoleId, SubmittedBy; public Guid? CheckedBy; public DateTimeOffset Submitted; public HomeworkStatus Status;
        public string StudentComment, TeacherComment; public Guid[] Attachments = Array.Empty<Guid>();
    }
    public class GradeRec
    {
        public Guid Id, EventId, EntityId, StudentRoleId, TeacherRoleId; public EventKind Kind; public GradeType Type;
        public double Mark; public string Grade, Comment; public bool Published = true; public List<Guid> Attachments = new();
    }
    public record TrackerEvent(DateTimeOffset At, Guid RoleId, Guid TestId, int EventType, string Metadata);
    class JoinState { public DateTimeOffset AvailableAt; public bool Granted; }

    readonly object gate = new();
    readonly Random random = new();
    public OrganizationDto Organization;
    public readonly Dictionary<Guid, UserRec> Users = new();
    public readonly Dictionary<Guid, RoleRec> Roles = new();
    public readonly Dictionary<Guid, SeedGroup> Groups = new();
    public readonly Dictionary<Guid, SeedSubject> Subjects = new();
    public readonly Dictionary<Guid, FileRec> Files = new();
    public readonly Dictionary<Guid, LessonRec> Lessons = new();
    public readonly Dictionary<Guid, TestRec> Tests = new();
    public readonly Dictionary<Guid, HomeworkRec> Homeworks = new();
    public readonly List<AppliedTestRec> AppliedTests = new();
    public readonly List<AppliedHomeworkRec> AppliedHomeworks = new();
    public readonly List<GradeRec> Grades = new();
    public readonly List<TrackerEvent> TrackerEvents = new();
    readonly Dictionary<(Guid, Guid), JoinState> joins = new();
    readonly Dictionary<string, (string Code, DateTimeOffset Expires)> smsCodes = new();
    public static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(5);
    public const int CodeLength = 4;
    public static readonly TimeSpan JoinWait = TimeSpan.FromSeconds(3);

    // ---- seed ----
    /// <summary>The store the server last loaded: its data, as the tests see it.</summary>
    public static Store Current { get; private set; }

    /// <summary>Requests under this path fail with 503 while it is set: a test's switch for an outage of that service.</summary>
    public volatile string FailingPath;

    public static Store Load(string path, DateTimeOffset now)
    {
        var seed = JsonSerializer.Deserialize<Seed>(System.IO.File.ReadAllText(path), new JsonSerializerOptions(Json.Options) { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        var s = new Store();
        s.Fill(seed, now);
        return Current = s;
    }

    static DateTimeOffset At(DateTimeOffset now, int day, string time)
    {
        var local = now.ToLocalTime();
        time = (time ?? "09:00").Trim();
        if (time.StartsWith("now", StringComparison.OrdinalIgnoreCase))
        {
            var baseTime = new DateTimeOffset(local.Year, local.Month, local.Day, local.Hour, local.Minute, 0, local.Offset).AddDays(day);
            var rest = time[3..].Trim();
            if (rest.Length == 0) return baseTime;
            var delta = TimeSpan.Parse(rest[1..], CultureInfo.InvariantCulture);
            return rest[0] == '-' ? baseTime - delta : baseTime + delta;
        }
        var date = local.Date.AddDays(day) + TimeSpan.Parse(time, CultureInfo.InvariantCulture);
        return new DateTimeOffset(date, TimeZoneInfo.Local.GetUtcOffset(date));
    }

    static TimeSpan? Span(string s) => string.IsNullOrEmpty(s) ? null : TimeSpan.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>A Guid that stays the same for the same text (generated lessons keep their ids across restarts).</summary>
    static Guid StableId(string text) => new(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    void Fill(Seed seed, DateTimeOffset now)
    {
        var o = seed.Organization;
        Organization = new OrganizationDto(o.Id, o.Name, o.Address, null, o.Email);
        foreach (var u in seed.Users)
        {
            Users[u.Id] = new UserRec
            {
                Id = u.Id, FirstName = u.FirstName, LastName = u.LastName, Phone = Digits(u.Phone), Email = u.Email, Gender = u.Gender,
                BirthDate = string.IsNullOrEmpty(u.BirthDate) ? null : new DateTimeOffset(DateTime.Parse(u.BirthDate, CultureInfo.InvariantCulture), TimeSpan.Zero),
                IsActive = u.IsActive, AvatarFileId = u.AvatarFileId,
            };
            foreach (var r in u.Roles) Roles[r.Id] = new RoleRec { Id = r.Id, UserId = u.Id, Type = r.RoleType, ChildRoleIds = u.ChildRoleIds };
        }
        foreach (var g in seed.Groups) Groups[g.Id] = g;
        foreach (var sub in seed.Subjects) Subjects[sub.Id] = sub;
        foreach (var f in seed.Files)
        {
            var bytes = f.PdfText != null ? Pdf(f.PdfText) : f.Png != null ? Png(f.Png) : f.M4aSeconds is double seconds ? M4a(seconds)
                : f.Base64 != null ? Convert.FromBase64String(f.Base64) : Encoding.UTF8.GetBytes(f.Text ?? "");
            var ct = f.ContentType ?? (f.PdfText != null ? "application/pdf" : f.Png != null ? "image/png" : f.M4aSeconds != null ? "audio/mp4" : "text/plain");
            Files[f.Id] = new FileRec { Bytes = bytes, Info = FileInfoFor(f.Id, f.Name, ct, o.Id, bytes, now.AddDays(-30)) };
        }
        for (var day = -seed.TimetableDays; day <= seed.TimetableDays; day++)
        {
            var date = now.ToLocalTime().Date.AddDays(day);
            var weekday = ((int)date.DayOfWeek + 6) % 7 + 1;
            foreach (var slot in seed.Timetable.Where(t => t.Weekdays.Contains(weekday)))
            {
                var l = LessonFrom(slot, day, now, slot.Duration, slot.VcsType, slot.Link, false, null);
                l.Id = StableId($"{slot.Key}:{date:yyyy-MM-dd}");
                Lessons[l.Id] = l;
            }
        }
        foreach (var sl in seed.Lessons) Lessons[sl.Id] = LessonFrom(sl, sl.Day, now, sl.Duration, sl.VcsType, sl.Link, sl.IsExtra, sl.Comment);
        foreach (var t in seed.Tests)
            Tests[t.Id] = new TestRec
            {
                Id = t.Id, Name = t.Name, SubjectId = t.SubjectId, GroupId = t.GroupId, TeacherRoleId = t.TeacherRoleId, Type = t.Type,
                Details = t.Details, Location = t.Location, TeacherComment = t.TeacherComment, LessonId = t.LessonId, GradeType = t.GradeType,
                Start = At(now, t.Day, t.Time), Duration = Span(t.Duration),
                Finish = t.FinishTime == null ? null : At(now, t.FinishDay ?? t.Day, t.FinishTime),
                Attachments = t.Attachments, Questions = t.Questions,
            };
        foreach (var h in seed.Homeworks)
            Homeworks[h.Id] = new HomeworkRec
            {
                Id = h.Id, Title = h.Name, SubjectId = h.SubjectId, GroupId = h.GroupId, TeacherRoleId = h.TeacherRoleId, Type = h.Type,
                Details = h.Details, Location = h.Location, TeacherComment = h.TeacherComment, LessonId = h.LessonId, ParentId = h.ParentId,
                GradeType = h.GradeType, Start = At(now, h.Day, h.Time), Deadline = At(now, h.DeadlineDay, h.DeadlineTime ?? "23:59"),
                Attachments = h.Attachments,
            };
        // Past results go through the same checking as a live submission; the teacher's check is laid on top.
        foreach (var r in seed.TestResults)
        {
            var test = Tests[r.TestId];
            var spent = Span(r.SpentTime) ?? TimeSpan.FromMinutes(20);
            var req = new SubmitTestRequest
            {
                TestId = r.TestId, JoinedAt = test.Start, CompletedAt = test.Start + spent,
                TestAnswers = r.Answers.Select(a => new SubmitAnswer
                {
                    QuestionId = a.QuestionId, Status = QuestionStatus.Answered, SelectedAnswers = a.Selected?.ToArray(),
                    Text = a.Text, Attachments = a.Attachments?.ToArray(),
                }).ToArray(),
            };
            var applied = Submit(r.StudentRoleId, req, test.Start + spent, r.Id, seeding: true);
            if (r.TeacherPoints != null)
            {
                foreach (var q in applied.Questions)
                    if (r.TeacherPoints.TryGetValue(q.QuestionId, out var pts))
                    {
                        var max = test.Questions.First(x => x.Id == q.QuestionId).MaxPoints;
                        q.Points = pts;
                        q.Status = pts >= max ? QuestionStatus.ValidByTeacher : QuestionStatus.NotValidByTeacher;
                    }
                applied.Status = CheckStatus.CheckedByTeacher;
                applied.CheckedBy = test.TeacherRoleId;
                applied.TeacherComment = r.TeacherComment;
                GradeTest(test, applied, r.Grade);
            }
        }
        foreach (var h in seed.HomeworkSubmissions)
        {
            var hw = Homeworks[h.HomeworkId];
            var rec = new AppliedHomeworkRec
            {
                Id = h.Id, HomeworkId = h.HomeworkId, StudentRoleId = h.StudentRoleId, SubmittedBy = Roles[h.StudentRoleId].UserId,
                Submitted = At(now, h.Day, h.Time), Status = h.Status, StudentComment = h.Comment, TeacherComment = h.TeacherComment,
                Attachments = h.Attachments.ToArray(), CheckedBy = h.Status >= HomeworkStatus.CheckedByTeacher ? hw.TeacherRoleId : null,
            };
            AppliedHomeworks.Add(rec);
            if (h.Mark is double mark)
                Grades.Add(new GradeRec
                {
                    Id = StableId("grade:" + h.Id), Kind = EventKind.Homework, EventId = hw.Id, EntityId = rec.Id, StudentRoleId = h.StudentRoleId,
                    TeacherRoleId = hw.TeacherRoleId, Type = hw.GradeType, Mark = mark, Grade = h.Grade ?? GradeText(hw.GradeType, mark), Comment = h.TeacherComment,
                });
        }
        foreach (var g in seed.Grades)
        {
            var l = Lessons[g.LessonId];
            Grades.Add(new GradeRec
            {
                Id = g.Id, Kind = EventKind.Lesson, EventId = l.Id, EntityId = l.Id, StudentRoleId = g.StudentRoleId, TeacherRoleId = l.TeacherRoleId,
                Type = l.GradeType, Mark = g.Mark, Grade = g.Grade ?? GradeText(l.GradeType, g.Mark), Comment = g.Comment, Attachments = g.Attachments,
            });
        }
    }

    static LessonRec LessonFrom(SeedEventBase e, int day, DateTimeOffset now, string duration, int vcs, string link, bool extra, string comment) => new()
    {
        Id = e.Id, Name = e.Name, SubjectId = e.SubjectId, GroupId = e.GroupId, TeacherRoleId = e.TeacherRoleId, Type = e.Type,
        Details = e.Details, Location = e.Location, GradeType = e.GradeType, Start = At(now, day, e.Time),
        Duration = Span(duration) ?? TimeSpan.FromMinutes(45), VcsType = vcs, Link = link, IsExtra = extra, Comment = comment ?? "",
        Attachments = e.Attachments,
    };

    // ---- helpers ----
    public static string Digits(string phone) => new((phone ?? "").Where(char.IsDigit).ToArray());

    public static string GradeText(GradeType type, double mark) => type switch
    {
        GradeType.Percent => $"{Math.Round(mark):0}%",
        GradeType.Uspgs or GradeType.Usgpas => mark >= 90 ? "A" : mark >= 80 ? "B" : mark >= 70 ? "C" : mark >= 60 ? "D" : "F",
        GradeType.Ipgs => Math.Max(1, (int)Math.Round(mark * 12 / 100)).ToString(CultureInfo.InvariantCulture),
        GradeType.CommentOnly => "",
        _ => mark.ToString("0.#", CultureInfo.InvariantCulture),
    };

    static FileDto FileInfoFor(Guid id, string name, string contentType, Guid owner, byte[] bytes, DateTimeOffset at)
    {
        var ext = Path.GetExtension(name ?? "");
        var hash = BitConverter.ToUInt64(SHA256.HashData(bytes), 0).ToString(CultureInfo.InvariantCulture);
        return new FileDto(id, name, ext, owner, contentType ?? "application/octet-stream", hash, bytes.Length, $"files/{id:N}{ext}", at);
    }

    public T Locked<T>(Func<T> f) { lock (gate) return f(); }

    RoleRec RoleOf(Caller c) => c.RoleId is Guid r && Roles.TryGetValue(r, out var role) ? role
        : throw new ApiException(401, Codes.Unauthorized, "a role token is needed");

    /// <summary>The student roles whose data the caller sees: the student itself, a parent's children.</summary>
    HashSet<Guid> StudentRoles(Caller c)
    {
        var role = RoleOf(c);
        return role.Type switch
        {
            RoleType.Student => new() { role.Id },
            RoleType.Parent => role.ChildRoleIds.ToHashSet(),
            _ => new(),
        };
    }

    HashSet<Guid> GroupIds(Caller c)
    {
        var role = RoleOf(c);
        if (role.Type == RoleType.Teacher)
            return Subjects.Values.Where(s => s.TeacherRoleIds.Contains(role.Id)).SelectMany(s => s.GroupIds)
                .Concat(Groups.Values.Where(g => g.ManagerRoleId == role.Id).Select(g => g.Id)).ToHashSet();
        var students = StudentRoles(c);
        return Groups.Values.Where(g => g.StudentRoleIds.Any(students.Contains)).Select(g => g.Id).ToHashSet();
    }

    Guid Student(Caller c) => RoleOf(c) is { Type: RoleType.Student } r ? r.Id : throw new ApiException(403, Codes.InvalidRole, "only a student can do this");

    FileDto[] FileList(IEnumerable<Guid> ids) => (ids ?? Enumerable.Empty<Guid>()).Where(Files.ContainsKey).Select(i => Files[i].Info).ToArray();
    UserRec UserOfRole(Guid roleId) => Roles.TryGetValue(roleId, out var r) ? Users[r.UserId] : null;
    string NameOfRole(Guid roleId) => UserOfRole(roleId) is { } u ? $"{u.FirstName} {u.LastName}" : null;

    // ---- users and auth ----
    public UserRec UserByPhone(string phone) => Locked(() => Users.Values.FirstOrDefault(u => u.Phone == Digits(phone)));

    public string NewCode(string phone)
    {
        lock (gate)
        {
            var code = random.Next((int)Math.Pow(10, CodeLength)).ToString(new string('0', CodeLength), CultureInfo.InvariantCulture);
            smsCodes[Digits(phone)] = (code, DateTimeOffset.UtcNow + CodeLifetime);
            return code;
        }
    }

    public UserRec CheckCode(string phone, string code)
    {
        lock (gate)
        {
            var key = Digits(phone);
            var user = Users.Values.FirstOrDefault(u => u.Phone == key) ?? throw new ApiException(404, Codes.UserDoesntExist, "no user has this phone number");
            if (!smsCodes.TryGetValue(key, out var sent) || sent.Expires < DateTimeOffset.UtcNow)
            {
                smsCodes.Remove(key);
                throw ApiException.Bad(Codes.SmsCodeNotFound, "no valid code was sent to this number; request a new one");
            }
            if (sent.Code != (code ?? "").Trim()) throw ApiException.Bad(Codes.SmsCodeIncorrect, "the code is incorrect");
            smsCodes.Remove(key);
            return user;
        }
    }

    public UserRec User(Guid id) => Locked(() => Users.TryGetValue(id, out var u) ? u : throw new ApiException(401, Codes.UserDoesntExist, "the token's user does not exist"));

    public RoleRec Role(Guid id) => Locked(() => Roles.TryGetValue(id, out var r) ? r : null);

    public UserDto GetUserDto(Guid userId) => Locked(() =>
    {
        var u = User(userId);
        return new UserDto(u.Id, u.FirstName, u.LastName, u.IsActive, u.PasswordChangeTime, u.BirthDate, u.Gender, u.Email, u.Phone,
            u.AvatarFileId is Guid a && Files.TryGetValue(a, out var f) ? f.Info : null);
    });

    RoleDto ToRole(RoleRec r) => new(r.Id, r.UserId, r.Type, Organization.Id);

    public AvailableRolesDto AvailableRoles(Guid userId) => Locked(() =>
    {
        var mine = Roles.Values.Where(r => r.UserId == userId).ToList();
        RoleDto[] Of(RoleType t) { var a = mine.Where(r => r.Type == t).Select(ToRole).ToArray(); return a.Length == 0 ? null : a; }
        return new AvailableRolesDto(Of(RoleType.Admin), Of(RoleType.SuperAdmin), Of(RoleType.Student), Of(RoleType.Teacher), Of(RoleType.Parent));
    });

    public StudentDto GetStudent(Caller c) => Locked(() =>
    {
        var id = Student(c);
        var r = Roles[id];
        var groups = Groups.Values.Where(g => g.StudentRoleIds.Contains(id)).Select(ToGroup).ToArray();
        var parents = Roles.Values.Where(p => p.Type == RoleType.Parent && p.ChildRoleIds.Contains(id)).Select(p => new RoleRefDto(p.Id, p.UserId)).ToArray();
        return new StudentDto(r.Id, r.UserId, r.Type, Organization.Id, Organization, groups, Array.Empty<CourseDto>(), parents);
    });

    public ParentDto GetParent(Caller c) => Locked(() =>
    {
        var r = RoleOf(c);
        if (r.Type != RoleType.Parent) throw new ApiException(403, Codes.InvalidRole, "the token's role is not a parent");
        return new ParentDto(r.Id, r.UserId, r.Type, Organization.Id, r.ChildRoleIds.Where(Roles.ContainsKey).Select(s => new RoleRefDto(s, Roles[s].UserId)).ToArray());
    });

    ParticipantDto Participant(RoleRec r)
    {
        var u = Users[r.UserId];
        return new ParticipantDto(u.Id, u.Id, r.Id, u.FirstName, u.LastName, u.IsActive, u.BirthDate, u.Gender, u.Email, null,
            u.AvatarFileId is Guid a && Files.TryGetValue(a, out var f) ? f.Info : null);
    }

    public ParticipantDto[] Teachers(Caller c) => Locked(() => { RoleOf(c); return Roles.Values.Where(r => r.Type == RoleType.Teacher).Select(Participant).ToArray(); });

    public UserDto UpdateAvatar(Caller c, Guid fileId) => Locked(() =>
    {
        RoleOf(c);
        if (!Files.TryGetValue(fileId, out var f)) throw new ApiException(404, Codes.FileNotFound, "no such file");
        if (!f.Info.ContentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase)) throw ApiException.Bad(-1402, "an avatar must be an image");
        User(c.UserId).AvatarFileId = fileId;
        return GetUserDto(c.UserId);
    });

    public FileDto AvatarOfRole(Caller c, Guid roleId) => Locked(() =>
    {
        RoleOf(c);
        var u = UserOfRole(roleId) ?? throw ApiException.NotFound("role");
        return u.AvatarFileId is Guid a && Files.TryGetValue(a, out var f) ? f.Info : throw new ApiException(404, Codes.FileNotFound, "this user has no avatar");
    });

    public void UpdateUser(Caller c, UpdateUserRequest req)
    {
        lock (gate)
        {
            RoleOf(c);
            if (req == null) throw ApiException.Bad(Codes.FieldMissing, "a body is needed");
            if (req.FirstName != null && req.FirstName.Trim().Length == 0) throw ApiException.Bad(Codes.StringIsEmpty, "firstName is empty");
            if (req.LastName != null && req.LastName.Trim().Length == 0) throw ApiException.Bad(Codes.StringIsEmpty, "lastName is empty");
            if (req.BirthDate > DateTimeOffset.UtcNow) throw ApiException.Bad(Codes.ValidationFailed, "birthDate is in the future");
            if (req.Gender is < 0 or > 2) throw ApiException.Bad(Codes.ValidationFailed, "gender must be 0, 1 or 2");
            var u = User(c.UserId);
            if (req.FirstName != null) u.FirstName = req.FirstName.Trim();
            if (req.LastName != null) u.LastName = req.LastName.Trim();
            if (req.BirthDate != null) u.BirthDate = req.BirthDate;
            if (req.Gender != null) u.Gender = req.Gender;
        }
    }

    // ---- files ----
    public FileDto AddFile(Guid owner, string name, string contentType, byte[] bytes) => Locked(() =>
    {
        var id = Guid.NewGuid();
        var rec = new FileRec { Bytes = bytes, Info = FileInfoFor(id, name, contentType, owner, bytes, DateTimeOffset.UtcNow) };
        Files[id] = rec;
        return rec.Info;
    });

    public FileRec File(Guid id) => Locked(() => Files.TryGetValue(id, out var f) ? f : null);

    // ---- organization, groups, subjects ----
    GroupDto ToGroup(SeedGroup g) => new(g.Id, g.Name, g.Level, g.ManagerRoleId?.ToString(), Organization.Id.ToString());
    SubjectDto ToSubject(SeedSubject s) => new(s.Id, s.Name, s.Level, s.GroupIds.ToArray(), s.TeacherRoleIds.ToArray());

    public GroupDto[] ListGroups(Caller c, Guid? subjectId) => Locked(() =>
    {
        var mine = GroupIds(c);
        return Groups.Values.Where(g => mine.Contains(g.Id) && (subjectId == null || Subjects.TryGetValue(subjectId.Value, out var s) && s.GroupIds.Contains(g.Id)))
            .Select(ToGroup).ToArray();
    });

    public GroupParticipantsDto[] Participants(Caller c, Guid[] groupIds) => Locked(() =>
    {
        var mine = GroupIds(c);
        return (groupIds ?? Array.Empty<Guid>()).Distinct().Select(id => mine.Contains(id) && Groups.TryGetValue(id, out var g) ? g : throw ApiException.NotFound($"group {id}"))
            .Select(g => new GroupParticipantsDto(g.Id,
                g.ManagerRoleId is Guid m && Roles.ContainsKey(m) ? Participant(Roles[m]) : null,
                g.StudentRoleIds.Where(Roles.ContainsKey).Select(r => Participant(Roles[r])).ToArray(),
                Subjects.Values.Where(s => s.GroupIds.Contains(g.Id)).SelectMany(s => s.TeacherRoleIds).Distinct().Where(Roles.ContainsKey)
                    .Select(r => Participant(Roles[r])).ToArray()))
            .ToArray();
    });

    public SubjectDto[] ListSubjects(Caller c, Guid? groupId) => Locked(() =>
    {
        var mine = GroupIds(c);
        return Subjects.Values.Where(s => s.GroupIds.Any(mine.Contains) && (groupId == null || s.GroupIds.Contains(groupId.Value))).Select(ToSubject).ToArray();
    });

    // ---- schedule events ----
    LessonDto ToLesson(LessonRec l) => new(l.Id, l.Name ?? Subjects[l.SubjectId].Name, l.SubjectId, l.GroupId, ToSubject(Subjects[l.SubjectId]),
        ToGroup(Groups[l.GroupId]), l.Details, l.GradeType, l.Type, l.VcsType, l.Start, l.Duration, l.IsExtra, l.TeacherRoleId, l.Link, l.Location,
        l.Comment, FileList(l.Attachments));

    /// <summary>Answer options go out without isValid: the student is not told the right answers before the results.</summary>
    QuestionDto ToQuestion(SeedQuestion q, bool withValidity) => new(q.Id, q.Name, q.QuestionType, q.AnswerType, q.Description, q.MaxPoints,
        q.Formulas, q.AllAnswersRequired,
        q.Options.Count == 0 ? null : q.Options.Select(o => new AnswerOptionDto(o.Id, o.Name, withValidity ? o.IsValid : null, o.Text ?? o.Name, null, q.Id)).ToArray(),
        FileList(q.Attachments));

    TestDto ToTest(TestRec t, bool withQuestions = true) => new(t.Id, t.Name, t.SubjectId, t.GroupId, ToSubject(Subjects[t.SubjectId]), ToGroup(Groups[t.GroupId]),
        t.Details, t.GradeType, t.Type, t.Start, t.Finish, t.Duration, t.TeacherRoleId, t.TeacherComment, FileList(t.Attachments),
        withQuestions ? t.Questions.Select(q => ToQuestion(q, false)).ToArray() : null, t.Location, t.LessonId,
        t.LessonId is Guid l && Lessons.TryGetValue(l, out var lr) ? ToLesson(lr) : null);

    HomeworkDto ToHomework(HomeworkRec h) => new(h.Id, h.Title, h.Title, h.SubjectId, h.GroupId, ToSubject(Subjects[h.SubjectId]), ToGroup(Groups[h.GroupId]),
        h.Details, h.GradeType, h.Type, h.Start, h.Deadline, h.TeacherRoleId, h.ParentId, h.TeacherComment, FileList(h.Attachments), h.Location, h.LessonId,
        h.LessonId is Guid l && Lessons.TryGetValue(l, out var lr) ? ToLesson(lr) : null);

    IEnumerable<LessonRec> MyLessons(Caller c) { var g = GroupIds(c); return Lessons.Values.Where(l => g.Contains(l.GroupId)).OrderBy(l => l.Start); }
    IEnumerable<TestRec> MyTests(Caller c) { var g = GroupIds(c); return Tests.Values.Where(t => g.Contains(t.GroupId)).OrderBy(t => t.Start); }
    IEnumerable<HomeworkRec> MyHomeworks(Caller c) { var g = GroupIds(c); return Homeworks.Values.Where(h => g.Contains(h.GroupId)).OrderBy(h => h.Start); }

    public LessonDto[] ListLessons(Caller c) => Locked(() => MyLessons(c).Select(ToLesson).ToArray());
    public LessonDto GetLesson(Caller c, Guid id) => Locked(() => ToLesson(MyLessons(c).FirstOrDefault(l => l.Id == id) ?? throw ApiException.NotFound("lesson")));
    public TestDto GetTest(Caller c, Guid id) => Locked(() => ToTest(FindTest(c, id)));
    TestRec FindTest(Caller c, Guid id) => MyTests(c).FirstOrDefault(t => t.Id == id) ?? throw ApiException.NotFound("test");
    public TestDto[] ListTests(Caller c, int type) => Locked(() => MyTests(c).Where(t => type == 0 || t.Type == type).Select(t => ToTest(t)).ToArray());
    public HomeworkDto GetHomework(Caller c, Guid id) => Locked(() => ToHomework(FindHomework(c, id)));
    HomeworkRec FindHomework(Caller c, Guid id) => MyHomeworks(c).FirstOrDefault(h => h.Id == id) ?? throw ApiException.NotFound("homework");
    public HomeworkDto[] ChildHomeworks(Caller c, Guid parentId) => Locked(() =>
    {
        FindHomework(c, parentId);
        return MyHomeworks(c).Where(h => h.ParentId == parentId).Select(ToHomework).ToArray();
    });

    /// <summary>Events that overlap [start, finish].</summary>
    public ScheduleDto Schedule(Caller c, DateTimeOffset start, DateTimeOffset finish) => Locked(() =>
    {
        if (finish < start) throw ApiException.Bad(Codes.InvalidRequestParams, "finishLong is before startLong");
        return new ScheduleDto(
            MyLessons(c).Where(l => l.Start <= finish && l.End >= start).Select(ToLesson).ToArray(),
            MyTests(c).Where(t => t.Start <= finish && t.End >= start).Select(t => ToTest(t)).ToArray(),
            MyHomeworks(c).Where(h => h.Start <= finish && h.Deadline >= start).Select(ToHomework).ToArray(),
            Array.Empty<Guid>());
    });

    /// <summary>
    /// For each kind whose filter was sent: the first `limit` events not yet over at `date` (forward, by start) or begun before it
    /// (backward, latest end first), of the asked subtypes (none listed = all), subjects and teachers.
    /// </summary>
    public IntervalsDto ScheduleByLimit(Caller c, BoundaryRequest r) => Locked(() =>
    {
        if (r == null) throw ApiException.Bad(Codes.FieldMissing, "a body is needed");
        if (r.Limit <= 0) throw ApiException.Bad(Codes.InvalidRequestParams, "limit must be positive");
        var date = DateTimeOffset.FromUnixTimeMilliseconds(r.Date);
        bool Wanted(SubtypeFilter f, int type, Guid subject, Guid teacher) =>
            (f.SubTypes == null || f.SubTypes.Length == 0 || f.SubTypes.Contains(type))
            && (r.Subjects == null || r.Subjects.Length == 0 || r.Subjects.Contains(subject))
            && (r.Teachers == null || r.Teachers.Length == 0 || r.Teachers.Contains(teacher));
        IntervalDto[] Pick(SubtypeFilter f, IEnumerable<(Guid Id, string Name, int Type, Guid Subject, Guid Teacher, DateTimeOffset Start, DateTimeOffset End)> all)
        {
            if (f == null) return null;
            var matching = all.Where(e => Wanted(f, e.Type, e.Subject, e.Teacher));
            var picked = r.Forward
                ? matching.Where(e => e.End > date).OrderBy(e => e.Start)
                : matching.Where(e => e.Start < date).OrderByDescending(e => e.End);
            return picked.Take(r.Limit).Select(e => new IntervalDto(e.Id, e.Name, e.Start, e.End)).ToArray();
        }
        return new IntervalsDto(
            Pick(r.LessonFilter, MyLessons(c).Select(l => (l.Id, l.Name ?? Subjects[l.SubjectId].Name, l.Type, l.SubjectId, l.TeacherRoleId, l.Start, l.End))),
            Pick(r.TestFilter, MyTests(c).Select(t => (t.Id, t.Name, t.Type, t.SubjectId, t.TeacherRoleId, t.Start, t.End))),
            Pick(r.HomeworkFilter, MyHomeworks(c).Select(h => (h.Id, h.Title, h.Type, h.SubjectId, h.TeacherRoleId, h.Start, h.Deadline))));
    });

    // ---- tests ----
    public SubmitTestResponseDto SubmitTest(Caller c, SubmitTestRequest req) => Locked(() =>
    {
        if (req == null) throw ApiException.Bad(Codes.FieldMissing, "a body is needed");
        var student = Student(c);
        FindTest(c, req.TestId);
        var a = Submit(student, req, DateTimeOffset.UtcNow, Guid.NewGuid(), seeding: false);
        return new SubmitTestResponseDto(a.Id, Tests[a.TestId].Name);
    });

    /// <summary>Checks a submission: choice answers against the valid options, other answers left for the teacher.</summary>
    AppliedTestRec Submit(Guid studentRoleId, SubmitTestRequest req, DateTimeOffset now, Guid id, bool seeding)
    {
        var test = Tests.TryGetValue(req.TestId, out var t) ? t : throw ApiException.NotFound("test");
        var mock = test.Type == 6;
        if (!seeding && !mock)
        {
            if (now < test.Start) throw ApiException.Bad(Codes.TestNotStartedYet, "the test has not started yet");
            if (AppliedTests.Any(x => x.TestId == test.Id && x.StudentRoleId == studentRoleId))
                throw new ApiException(409, Codes.TestAlreadySubmitted, "this test was already submitted");
        }
        var answers = req.TestAnswers ?? Array.Empty<SubmitAnswer>();
        foreach (var ans in answers)
        {
            var q = test.Questions.FirstOrDefault(x => x.Id == ans.QuestionId) ?? throw ApiException.Bad(Codes.TestInvalidQuestionId, $"question {ans.QuestionId} is not in this test");
            foreach (var sel in ans.SelectedAnswers ?? Array.Empty<Guid>())
                if (q.Options.All(o => o.Id != sel)) throw ApiException.Bad(Codes.TestInvalidAnswerOptionId, $"option {sel} is not an option of question {q.Id}");
            foreach (var f in ans.Attachments ?? Array.Empty<Guid>())
                if (!Files.ContainsKey(f)) throw new ApiException(404, Codes.FileNotFound, $"attachment {f} was never uploaded");
        }
        var applied = new AppliedTestRec
        {
            Id = id, TestId = test.Id, StudentRoleId = studentRoleId, Submitted = now, Completed = req.CompletedAt ?? now,
        };
        applied.Spent = req.JoinedAt is DateTimeOffset j && applied.Completed > j ? TimeSpan.FromSeconds(Math.Floor((applied.Completed - j).TotalSeconds)) : TimeSpan.Zero;
        var needsTeacher = false;
        foreach (var q in test.Questions)
        {
            var ans = answers.FirstOrDefault(x => x.QuestionId == q.Id);
            var selected = ans?.SelectedAnswers ?? Array.Empty<Guid>();
            var text = string.IsNullOrWhiteSpace(ans?.Text) ? null : ans.Text;
            var files = ans?.Attachments ?? Array.Empty<Guid>();
            var aq = new AppliedQuestionRec { Id = StableId($"{id}:{q.Id}"), QuestionId = q.Id, Selected = selected, Text = text, Attachments = files };
            var answered = selected.Length > 0 || text != null || files.Length > 0;
            if (!answered)
                aq.Status = ans == null ? QuestionStatus.Intact : ans.Status is QuestionStatus.Visited or QuestionStatus.Active ? ans.Status : QuestionStatus.Visited;
            else if (q.AnswerType is AnswerType.SingleSelect or AnswerType.MultipleSelect)
            {
                var valid = q.Options.Where(o => o.IsValid).Select(o => o.Id).ToHashSet();
                var right = selected.Distinct().Count(valid.Contains);
                var wrong = selected.Distinct().Count(s => !valid.Contains(s));
                if (q.AnswerType == AnswerType.SingleSelect || q.AllAnswersRequired)
                    aq.Points = wrong == 0 && right == valid.Count ? q.MaxPoints : 0;
                else
                    aq.Points = valid.Count == 0 ? 0 : Math.Max(0, (int)Math.Round(q.MaxPoints * (right - wrong) / (double)valid.Count));
                aq.Status = aq.Points >= q.MaxPoints ? QuestionStatus.AutoCheckValid : QuestionStatus.AutoCheckNotValid;
            }
            else
            {
                aq.Status = QuestionStatus.Answered;
                needsTeacher = true;
            }
            applied.Questions.Add(aq);
        }
        if (mock) AppliedTests.RemoveAll(x => x.TestId == test.Id && x.StudentRoleId == studentRoleId);
        AppliedTests.Add(applied);
        applied.Status = needsTeacher ? CheckStatus.Pending : CheckStatus.AutoChecked;
        if (!needsTeacher) GradeTest(test, applied, null);
        return applied;
    }

    void GradeTest(TestRec test, AppliedTestRec a, string gradeText)
    {
        var max = test.Questions.Sum(q => q.MaxPoints);
        var mark = max == 0 ? 0 : Math.Round(100.0 * a.Questions.Sum(q => q.Points) / max, 1);
        Grades.RemoveAll(g => g.EntityId == a.Id);
        Grades.Add(new GradeRec
        {
            Id = StableId("grade:" + a.Id), Kind = EventKind.Test, EventId = test.Id, EntityId = a.Id, StudentRoleId = a.StudentRoleId,
            TeacherRoleId = test.TeacherRoleId, Type = test.GradeType, Mark = mark, Grade = gradeText ?? GradeText(test.GradeType, mark), Comment = a.TeacherComment,
        });
    }

    GradeDto ToGrade(GradeRec g) => g == null ? null : new(g.Id, g.Grade, g.Type, g.Published, g.Grade, g.Mark, g.Comment, g.EntityId, g.StudentRoleId);
    GradeRec GradeOf(Guid entityId) => Grades.FirstOrDefault(g => g.EntityId == entityId && g.Published);

    AppliedTestDto ToAppliedTest(AppliedTestRec a, bool full)
    {
        var test = Tests[a.TestId];
        AppliedQuestionDto Q(AppliedQuestionRec q)
        {
            var sq = test.Questions.First(x => x.Id == q.QuestionId);
            var chosen = sq.Options.Where(o => q.Selected.Contains(o.Id)).Select(o => new AnswerOptionDto(o.Id, o.Name, o.IsValid, o.Text ?? o.Name, null, sq.Id)).ToArray();
            return new AppliedQuestionDto(q.Id, sq.Name, q.Points, q.Status, a.Id, ToQuestion(sq, true), q.Text, null, chosen, null, FileList(q.Attachments));
        }
        return new AppliedTestDto(a.Id, test.Name, a.CheckedBy, a.StudentRoleId, a.TestId, a.Completed, a.Submitted, a.Spent, 1, a.Status,
            full ? a.Questions.Select(Q).ToArray() : null,
            full && a.TeacherComment != null ? new CommentAttachmentsDto(a.TeacherComment, Array.Empty<FileDto>()) : null,
            full ? Array.Empty<FileDto>() : null, full ? ToGrade(GradeOf(a.Id)) : null);
    }

    public AppliedTestDto TestResults(Caller c, Guid appliedTestId) => Locked(() =>
    {
        var mine = StudentRoles(c);
        var a = AppliedTests.FirstOrDefault(x => x.Id == appliedTestId && mine.Contains(x.StudentRoleId)) ?? throw ApiException.NotFound("test result");
        return ToAppliedTest(a, true);
    });

    public AppliedTestDto[] TestResultsForSelf(Caller c, Guid? testId) => Locked(() =>
    {
        var mine = StudentRoles(c);
        return AppliedTests.Where(x => mine.Contains(x.StudentRoleId) && (testId == null || x.TestId == testId))
            .OrderByDescending(x => x.Submitted).Select(x => ToAppliedTest(x, false)).ToArray();
    });

    // ---- homework ----
    AppliedHomeworkDto ToAppliedHomework(AppliedHomeworkRec a)
    {
        var grades = Grades.Where(g => g.EntityId == a.Id && g.Published).Select(ToGrade).ToArray();
        return new AppliedHomeworkDto(a.Id, Homeworks[a.HomeworkId].Title, a.CheckedBy, a.StudentRoleId, a.HomeworkId, a.Submitted, a.Submitted,
            TimeSpan.Zero, a.Status, a.SubmittedBy, a.StudentComment,
            a.TeacherComment == null ? null : new CommentAttachmentsDto(a.TeacherComment, Array.Empty<FileDto>()),
            FileList(a.Attachments), grades.FirstOrDefault(), grades);
    }

    public AppliedHomeworkDto SubmitHomework(Caller c, SubmitHomeworkRequest req) => Locked(() =>
    {
        if (req == null) throw ApiException.Bad(Codes.FieldMissing, "a body is needed");
        var student = Student(c);
        var hw = FindHomework(c, req.HomeworkId);
        var last = AppliedHomeworks.Where(x => x.HomeworkId == hw.Id && x.StudentRoleId == student).OrderByDescending(x => x.Submitted).FirstOrDefault();
        if (last?.Status == HomeworkStatus.CheckedByTeacher) throw new ApiException(409, Codes.HomeworkIsAlreadyChecked, "this homework is already checked");
        foreach (var f in req.Attachments ?? Array.Empty<Guid>())
            if (!Files.ContainsKey(f)) throw new ApiException(404, Codes.FileNotFound, $"attachment {f} was never uploaded");
        if (string.IsNullOrWhiteSpace(req.StudentComment) && (req.Attachments == null || req.Attachments.Length == 0) && hw.Type is 1 or 4)
            throw ApiException.Bad(Codes.FieldMissing, "an online homework needs a comment or an attachment");
        var rec = new AppliedHomeworkRec
        {
            Id = Guid.NewGuid(), HomeworkId = hw.Id, StudentRoleId = student, SubmittedBy = c.UserId, Submitted = DateTimeOffset.UtcNow,
            Status = HomeworkStatus.Submitted, StudentComment = req.StudentComment, Attachments = req.Attachments ?? Array.Empty<Guid>(),
        };
        AppliedHomeworks.Add(rec);
        return ToAppliedHomework(rec);
    });

    public AppliedHomeworkDto[] AppliedHomeworksOf(Caller c, Guid homeworkId) => Locked(() =>
    {
        FindHomework(c, homeworkId);
        var mine = StudentRoles(c);
        return AppliedHomeworks.Where(x => x.HomeworkId == homeworkId && mine.Contains(x.StudentRoleId))
            .OrderByDescending(x => x.Submitted).Select(ToAppliedHomework).ToArray();
    });

    // ---- grades ----
    Guid CheckStudent(Caller c, Guid studentId) => StudentRoles(c).Contains(studentId) ? studentId
        : throw new ApiException(403, Codes.AccessDenied, "these are not your grades");

    public GradeDto GetGrade(Caller c, Guid entityId, Guid subjectId, Guid studentId) => Locked(() =>
    {
        CheckStudent(c, studentId);
        var g = Grades.FirstOrDefault(x => x.EntityId == entityId && x.StudentRoleId == studentId && x.Published
                                           && (subjectId == Guid.Empty || SubjectOf(x) == subjectId));
        return ToGrade(g ?? throw ApiException.NotFound("grade"));
    });

    Guid SubjectOf(GradeRec g) => g.Kind switch
    {
        EventKind.Lesson => Lessons[g.EventId].SubjectId,
        EventKind.Test => Tests[g.EventId].SubjectId,
        _ => Homeworks[g.EventId].SubjectId,
    };

    (string Name, int Type, DateTimeOffset Start, DateTimeOffset End) EventOf(GradeRec g) => g.Kind switch
    {
        EventKind.Lesson => (Lessons[g.EventId].Name ?? Subjects[Lessons[g.EventId].SubjectId].Name, Lessons[g.EventId].Type, Lessons[g.EventId].Start, Lessons[g.EventId].End),
        EventKind.Test => (Tests[g.EventId].Name, Tests[g.EventId].Type, Tests[g.EventId].Start, Tests[g.EventId].End),
        _ => (Homeworks[g.EventId].Title, Homeworks[g.EventId].Type, Homeworks[g.EventId].Start, Homeworks[g.EventId].Deadline),
    };

    public StudentGradesDto[] StudentGrades(Caller c, StudentGradesRequest req) => Locked(() =>
    {
        var ids = req?.StudentIds is { Length: > 0 } s ? s : StudentRoles(c).ToArray();
        return ids.Distinct().Select(id => CheckStudent(c, id)).Select(id => new StudentGradesDto(id,
            Grades.Where(g => g.StudentRoleId == id && g.Published)
                .Where(g => req?.SubjectIds is not { Length: > 0 } || req.SubjectIds.Contains(SubjectOf(g)))
                .Where(g => (req?.StartPeriod == null || EventOf(g).Start >= req.StartPeriod) && (req?.EndPeriod == null || EventOf(g).End <= req.EndPeriod))
                .GroupBy(SubjectOf)
                .Select(grp => new SubjectGradesDto(grp.Key, Subjects[grp.Key].Name, grp.Select(g =>
                {
                    var e = EventOf(g);
                    return new EventGradeDto(g.Id, g.Grade, g.Type, g.Published, g.Grade, g.Mark, g.Comment, g.EntityId, g.StudentRoleId,
                        Subjects[grp.Key].Name, g.Kind, e.Type, g.TeacherRoleId, NameOfRole(g.TeacherRoleId), e.Name, e.Start, e.End, g.EntityId, g.EventId);
                }).OrderBy(x => x.BeginTime).ToArray()))
                .ToArray())).ToArray();
    });

    public AverageDto[] Averages(Caller c) => Locked(() =>
    {
        var mine = StudentRoles(c);
        return Grades.Where(g => mine.Contains(g.StudentRoleId) && g.Published && g.Type != GradeType.CommentOnly)
            .GroupBy(SubjectOf)
            .Select(grp => new AverageDto(grp.Key, Subjects[grp.Key].Name, Math.Round(grp.Average(g => g.Mark), 1),
                new[] { EventKind.Lesson, EventKind.Test, EventKind.Homework }
                    .Select(k => new EventAverageDto(grp.Any(g => g.Kind == k) ? Math.Round(grp.Where(g => g.Kind == k).Average(g => g.Mark), 1) : null, k))
                    .ToArray()))
            .OrderBy(a => a.Name).ToArray();
    });

    public GradeAndTestDto[] TestGrades(Caller c, Guid studentId, Guid subjectId) => Locked(() =>
    {
        CheckStudent(c, studentId);
        return AppliedTests.Where(a => a.StudentRoleId == studentId && Tests[a.TestId].SubjectId == subjectId && GradeOf(a.Id) != null)
            .Select(a => new GradeAndTestDto(ToGrade(GradeOf(a.Id)), ToAppliedTest(a, true))).ToArray();
    });

    public GradeAndHomeworkDto[] HomeworkGrades(Caller c, Guid studentId, Guid subjectId) => Locked(() =>
    {
        CheckStudent(c, studentId);
        return AppliedHomeworks.Where(a => a.StudentRoleId == studentId && Homeworks[a.HomeworkId].SubjectId == subjectId && GradeOf(a.Id) != null)
            .Select(a => new GradeAndHomeworkDto(ToGrade(GradeOf(a.Id)), ToAppliedHomework(a))).ToArray();
    });

    public GradeAndLessonDto[] LessonGrades(Caller c, Guid studentId, Guid subjectId) => Locked(() =>
    {
        CheckStudent(c, studentId);
        return Grades.Where(g => g.Kind == EventKind.Lesson && g.StudentRoleId == studentId && g.Published && Lessons[g.EventId].SubjectId == subjectId)
            .Select(g => new GradeAndLessonDto(ToGrade(g), ToLesson(Lessons[g.EventId]))).ToArray();
    });

    public LessonResultDto[] LessonResults(Caller c, Guid lessonId) => Locked(() =>
    {
        var l = MyLessons(c).FirstOrDefault(x => x.Id == lessonId) ?? throw ApiException.NotFound("lesson");
        var g = Groups[l.GroupId];
        return StudentRoles(c).Where(g.StudentRoleIds.Contains).Select(id =>
        {
            var u = UserOfRole(id);
            var grades = Grades.Where(x => x.EntityId == l.Id && x.StudentRoleId == id && x.Published).ToList();
            return new LessonResultDto(id, u.FirstName, u.LastName, g.Id, g.Name, grades.Select(ToGrade).ToArray(),
                l.Start <= DateTimeOffset.UtcNow, grades.Select(x => x.Comment).FirstOrDefault(x => x != null), FileList(grades.SelectMany(x => x.Attachments)));
        }).ToArray();
    });

    // ---- the test tracker ----
    public void Track(Guid roleId, TrackerRequest r) { lock (gate) TrackerEvents.Add(new TrackerEvent(DateTimeOffset.UtcNow, roleId, r.TestId, r.EventType, r.Metadata)); }

    /// <summary>
    /// A join request: the first is pre-granted with the wait until the join opens (3 s, or the test's start if later),
    /// one after that time is granted. A finished test rejects; an already submitted one is an error.
    /// </summary>
    public (int? JoinEvent, TimeSpan? Wait, ErrorBody Error) Join(Guid roleId, Guid testId) => Locked<(int?, TimeSpan?, ErrorBody)>(() =>
    {
        var caller = new Caller(Roles.TryGetValue(roleId, out var r) ? r.UserId : Guid.Empty, roleId, "role");
        var test = MyTests(caller).FirstOrDefault(t => t.Id == testId);
        if (test == null) return (null, null, new ErrorBody("no such test for this student", Codes.EntityNotFound));
        if (test.Type != 6 && AppliedTests.Any(a => a.TestId == testId && a.StudentRoleId == roleId))
            return (null, null, new ErrorBody("this test was already submitted", Codes.TestAlreadySubmitted));
        var now = DateTimeOffset.UtcNow;
        if (test.End < now) return (52, null, null);
        if (!joins.TryGetValue((roleId, testId), out var state))
        {
            joins[(roleId, testId)] = state = new JoinState { AvailableAt = test.Start > now + JoinWait ? test.Start : now + JoinWait };
            return (56, state.AvailableAt - now, null);
        }
        if (now + TimeSpan.FromMilliseconds(200) >= state.AvailableAt) { state.Granted = true; return (53, null, null); }
        return (56, state.AvailableAt - now, null);
    });

    // ---- generated file contents for the seed ----
    /// <summary>A one-page PDF that shows the given text.</summary>
    static byte[] Pdf(string text)
    {
        string Esc(string s) => new string(s.Select(ch => ch > 126 ? '?' : ch).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var content = "BT /F1 14 Tf 56 780 Td 20 TL\n" + string.Concat(text.Split('\n').Select(l => $"({Esc(l)}) Tj T*\n")) + "ET";
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
            $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        };
        var sb = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++) { offsets.Add(sb.Length); sb.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n"); }
        var xref = sb.Length;
        sb.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var off in offsets) sb.Append($"{off:D10} 00000 n \n");
        sb.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(sb.ToString());
    }

    /// <summary>A 96×96 PNG of one colour; `color` is "#rrggbb" (anything else gives grey).</summary>
    static byte[] Png(string color)
    {
        const int size = 96;
        byte cr = 0x88, cg = 0x88, cb = 0x88;
        if (color is { Length: 7 } && color[0] == '#')
        {
            cr = Convert.ToByte(color[1..3], 16); cg = Convert.ToByte(color[3..5], 16); cb = Convert.ToByte(color[5..7], 16);
        }
        var raw = new byte[size * (1 + size * 3)];
        for (var y = 0; y < size; y++)
            for (var x = 0; x < size; x++)
            {
                var i = y * (1 + size * 3) + 1 + x * 3;
                var shade = (x / 12 + y / 12) % 2 == 0 ? 1.0 : 0.85;
                raw[i] = (byte)(cr * shade); raw[i + 1] = (byte)(cg * shade); raw[i + 2] = (byte)(cb * shade);
            }
        using var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
        using var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        void Chunk(string type, byte[] data)
        {
            var head = Encoding.ASCII.GetBytes(type);
            png.Write(BE(data.Length)); png.Write(head); png.Write(data);
            png.Write(BE((int)Crc(head.Concat(data).ToArray())));
        }
        Chunk("IHDR", BE(size).Concat(BE(size)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
        Chunk("IDAT", z.ToArray());
        Chunk("IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    /// <summary>An MPEG-4 audio file (.m4a) of a quiet 440 Hz tone as long as given: 8 kHz mono 16-bit PCM ('sowt' samples).</summary>
    static byte[] M4a(double seconds)
    {
        const int rate = 8000;
        var n = Math.Max(1, (int)(seconds * rate));
        var pcm = new byte[n * 2];
        for (var i = 0; i < n; i++) BitConverter.TryWriteBytes(pcm.AsSpan(i * 2), (short)(2000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
        byte[] Box(string type, params byte[][] parts) => BE(8 + parts.Sum(x => x.Length)).Concat(Encoding.ASCII.GetBytes(type)).Concat(parts.SelectMany(x => x)).ToArray();
        byte[] Full(string type, params byte[][] parts) => Box(type, parts.Prepend(new byte[4]).ToArray());
        byte[] U16(int v) => new[] { (byte)(v >> 8), (byte)v };
        var matrix = new[] { 0x10000, 0, 0, 0, 0x10000, 0, 0, 0, 0x40000000 }.SelectMany(BE).ToArray();
        var ftyp = Box("ftyp", Encoding.ASCII.GetBytes("M4A "), BE(0x200), Encoding.ASCII.GetBytes("M4A mp42isom"));
        var stbl = Box("stbl",
            Full("stsd", BE(1), Box("sowt", new byte[6], U16(1), new byte[8], U16(1), U16(16), U16(0), U16(0), BE(rate << 16))),
            Full("stts", BE(1), BE(n), BE(1)), Full("stsc", BE(1), BE(1), BE(n), BE(1)), Full("stsz", BE(2), BE(n)),
            Full("stco", BE(1), BE(ftyp.Length + 8)));
        var moov = Box("moov",
            Full("mvhd", BE(0), BE(0), BE(rate), BE(n), BE(0x10000), U16(0x100), new byte[10], matrix, new byte[24], BE(2)),
            Box("trak", Box("tkhd", new byte[] { 0, 0, 0, 7 }, BE(0), BE(0), BE(1), BE(0), BE(n), new byte[8], U16(0), U16(0), U16(0x100), U16(0), matrix, BE(0), BE(0)),
                Box("mdia", Full("mdhd", BE(0), BE(0), BE(rate), BE(n), U16(0x55C4), U16(0)),
                    Full("hdlr", BE(0), Encoding.ASCII.GetBytes("soun"), new byte[12], Encoding.ASCII.GetBytes("SoundHandler\0")),
                    Box("minf", Full("smhd", U16(0), U16(0)), Box("dinf", Full("dref", BE(1), Box("url ", new byte[] { 0, 0, 0, 1 }))), stbl))));
        return ftyp.Concat(Box("mdat", pcm)).Concat(moov).ToArray();
    }

    static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

    static uint Crc(byte[] data)
    {
        var crc = 0xFFFFFFFFu;
        foreach (var b in data)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
        }
        return ~crc;
    }
}
