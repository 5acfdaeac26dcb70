// Stand-in for the Campus API V2 server: the host, the JWTs and every REST route that SylaLia V2's client calls
// ({host}/api/v2/<service>/<method>, replies in the {"ok":…,"data":…} envelope).
//   dotnet run --project stubs/CampusApi -- --urls http://127.0.0.1:5080
// Options: --seed <path to a seed file> (default: seed.json beside the program).
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using CampusApi;
using Microsoft.AspNetCore.Http.Json;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
builder.Services.Configure<JsonOptions>(o => Json.Apply(o.SerializerOptions));
builder.Services.Configure<RouteHandlerOptions>(o => o.ThrowOnBadRequest = true);
builder.Services.AddSignalR(o => { o.KeepAliveInterval = TimeSpan.FromSeconds(5); o.EnableDetailedErrors = true; })
    .AddJsonProtocol(o => Json.Apply(o.PayloadSerializerOptions));
var seedPath = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
var store = Store.Load(seedPath, DateTimeOffset.Now);
builder.Services.AddSingleton(store);
var app = builder.Build();

// Errors: every failure is a non-2xx status with {"ok":false,"error":{"message","code"}}.
app.Use(async (ctx, next) =>
{
    try
    {
        // A request under store.FailingPath is refused with a 503 before any route runs, and the
        // catch below turns it into the usual error envelope, so one service can be made to look
        // unavailable.
        if (store.FailingPath is { } failing && ctx.Request.Path.StartsWithSegments(failing)) throw new ApiException(503, 0, $"{failing} is unavailable");
        await next();
        Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
    }
    catch (Exception e) when (!ctx.Response.HasStarted)
    {
        var (status, code) = e switch
        {
            ApiException a => (a.Status, a.Code),
            BadHttpRequestException b => (b.StatusCode, Codes.InvalidRequestParams),
            JsonException or FormatException => (400, Codes.InvalidRequestParams),
            _ => (500, 0),
        };
        if (status == 500) Console.Error.WriteLine(e);
        Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {status} {code} {e.Message}");
        await Api.Error(status, code, e.Message).ExecuteAsync(ctx);
    }
});

// The tracker hub takes the role token from the Authorization header or from ?access_token=.
app.Use(async (ctx, next) =>
{
    if (ctx.Request.Path.StartsWithSegments("/api/v2/test_tracker"))
    {
        var token = Api.Bearer(ctx) ?? ctx.Request.Query["access_token"].FirstOrDefault();
        var caller = Tokens.Read(token, store);
        if (caller?.RoleId == null) { await Api.Error(401, Codes.Unauthorized, "a valid role token is needed").ExecuteAsync(ctx); return; }
        ctx.Items[Api.CallerKey] = caller;
    }
    await next();
});

// ---- auth ----
var auth = app.MapGroup("/api/v2/auth");
auth.MapPost("/requestCode", (string phone) =>
{
    var user = store.UserByPhone(phone ?? throw Api.Missing("phone")) ?? throw new ApiException(404, Codes.UserDoesntExist, "this phone number is not registered");
    if (!user.IsActive) throw new ApiException(403, Codes.UserBlocked, "this user is blocked");
    var code = store.NewCode(phone);
    Console.WriteLine($"[SMS] to +{Store.Digits(phone)}: your SylaLia code is {code} (valid {Store.CodeLifetime.TotalMinutes:0} min)");
    return Api.Ok(new CodeLengthDto(Store.CodeLength));
});
auth.MapPost("/validateCode", (string phone, string code) =>
{
    var user = store.CheckCode(phone ?? throw Api.Missing("phone"), code ?? throw Api.Missing("code"));
    return Api.Ok(new ExtendedTokenDto(Tokens.PreAuth(user.Id), store.AvailableRoles(user.Id)));
});
auth.MapPost("/getRoleToken", (HttpContext c, Guid roleId, int? role) =>
{
    var who = Api.Who(c);
    var r = store.Role(roleId);
    if (r == null || r.UserId != who.UserId) throw new ApiException(403, Codes.InvalidRole, "this role is not the user's");
    if (role is int t && t != (int)r.Type) throw new ApiException(403, Codes.InvalidRole, $"role {roleId} is not of type {t}");
    return Api.Ok(new TokenDto(Tokens.Role(r)));
}).Token(pre: true, role: true);
auth.MapPost("/refreshRoleToken", (HttpContext c) => Api.Ok(new TokenDto(Tokens.Role(store.Role(Api.Who(c).RoleId.Value))))).Token(pre: false, role: true);

// ---- users ----
var users = app.MapGroup("/api/v2/users");
users.MapGet("/getUser", (HttpContext c) => Api.Ok(store.GetUserDto(Api.Who(c).UserId))).Token(pre: true, role: true);
users.MapGet("/getUserRoles", (HttpContext c) => Api.Ok(store.AvailableRoles(Api.Who(c).UserId))).Token(pre: true, role: true);
users.MapGet("/getStudent", (HttpContext c) => Api.Ok(store.GetStudent(Api.Who(c)))).Token();
users.MapGet("/getParent", (HttpContext c) => Api.Ok(store.GetParent(Api.Who(c)))).Token();
users.MapGet("/listTeachers", (HttpContext c) => Api.Ok(store.Teachers(Api.Who(c)))).Token();
users.MapPut("/updateAvatar", (HttpContext c, Guid fileId) => Api.Ok(store.UpdateAvatar(Api.Who(c), fileId))).Token();
users.MapGet("/getAvatarByRoleId", (HttpContext c, Guid roleId) => Api.Ok(store.AvatarOfRole(Api.Who(c), roleId))).Token();
users.MapPut("/updateUser", (HttpContext c, UpdateUserRequest request) => { store.UpdateUser(Api.Who(c), request); return Api.Ok(null); }).Token();

// ---- files ----
var files = app.MapGroup("/api/v2/files");
files.MapPost("/uploadMultipartPhysical", async (HttpContext c, CancellationToken ct) =>
{
    if (!c.Request.HasFormContentType || !(c.Request.ContentType ?? "").StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
        throw ApiException.Bad(Codes.RequestNotMultipart, "the request is not multipart/form-data");
    var form = await c.Request.ReadFormAsync();
    var parts = form.Files.Where(f => f.Name == "file").ToList();
    if (parts.Count == 0) parts = form.Files.ToList();
    if (parts.Count == 0) throw ApiException.Bad(Codes.FormDoesntContainFile, "the form has no file part");
    var saved = new List<FileDto>();
    foreach (var part in parts)
    {
        using var ms = new MemoryStream();
        await part.CopyToAsync(ms);
        saved.Add(store.AddFile(Api.Who(c).UserId, part.FileName, part.ContentType, ms.ToArray()));
    }
    return Api.Ok(saved);
}).Token(pre: true, role: true);
files.MapPost("/uploadImage", (HttpContext c, FileDataRequest file) =>
{
    if (file?.Bytes == null || file.Bytes.Length == 0) throw ApiException.Bad(Codes.FormDoesntContainFile, "no bytes were sent");
    var name = file.OriginalFilename ?? $"image{file.OriginalExtension}";
    return Api.Ok(store.AddFile(Api.Who(c).UserId, name, file.ContentType, file.Bytes));
}).Token(pre: true, role: true);
files.MapGet("/{id:guid}", (Guid id) =>
{
    var f = store.File(id) ?? throw new ApiException(404, Codes.FileNotFound, "no such file");
    return Results.File(f.Bytes, f.Info.ContentType, f.Info.OriginalFilename);
}).Token(pre: true, role: true);

// ---- grades ----
var grade = app.MapGroup("/api/v2/grade");
grade.MapGet("/getGrade", (HttpContext c, Guid entityId, Guid subjectId, Guid studentId) => Api.Ok(store.GetGrade(Api.Who(c), entityId, subjectId, studentId))).Token();
grade.MapGet("/getStudentTestGrades", (HttpContext c, Guid studentId, Guid subjectId) => Api.Ok(store.TestGrades(Api.Who(c), studentId, subjectId))).Token();
grade.MapGet("/getStudentHomeworkGrades", (HttpContext c, Guid studentId, Guid subjectId) => Api.Ok(store.HomeworkGrades(Api.Who(c), studentId, subjectId))).Token();
grade.MapGet("/getStudentLessonGrades", (HttpContext c, Guid studentId, Guid subjectId) => Api.Ok(store.LessonGrades(Api.Who(c), studentId, subjectId))).Token();
grade.MapPost("/getStudentGrades", async (HttpContext c, CancellationToken ct) => Api.Ok(store.StudentGrades(Api.Who(c), await Api.Body<StudentGradesRequest>(c)))).Token();
grade.MapGet("/listStudentAvgGrades", (HttpContext c) => Api.Ok(store.Averages(Api.Who(c)))).Token();

// ---- groups, subjects, organizations ----
app.MapGet("/api/v2/group/listGroups", (HttpContext c, Guid? subjectId) => Api.Ok(store.ListGroups(Api.Who(c), subjectId))).Token();
app.MapGet("/api/v2/group/getParticipantsForGroups", (HttpContext c, Guid[] groupIds) => Api.Ok(store.Participants(Api.Who(c), groupIds))).Token();
app.MapGet("/api/v2/subject/listSubjects", (HttpContext c, Guid? groupId) => Api.Ok(store.ListSubjects(Api.Who(c), groupId))).Token();
app.MapGet("/api/v2/organization/listOrganizations", () => Api.Ok(new[] { store.Organization })).Token(pre: true, role: true);

// ---- homework ----
var homework = app.MapGroup("/api/v2/homework");
homework.MapGet("/getHomework", (HttpContext c, Guid id) => Api.Ok(store.GetHomework(Api.Who(c), id))).Token();
homework.MapPut("/submitHomework", (HttpContext c, SubmitHomeworkRequest request) => Api.Ok(store.SubmitHomework(Api.Who(c), request))).Token();
homework.MapGet("/getAllAppliedHomeworks", (HttpContext c, Guid homeworkId) => Api.Ok(store.AppliedHomeworksOf(Api.Who(c), homeworkId))).Token();
homework.MapGet("/getAllHomeworks", (HttpContext c, Guid parentHomeworkId) => Api.Ok(store.ChildHomeworks(Api.Who(c), parentHomeworkId))).Token();

// ---- lessons ----
var lesson = app.MapGroup("/api/v2/lesson");
lesson.MapGet("/listLessons", (HttpContext c) => Api.Ok(store.ListLessons(Api.Who(c)))).Token();
lesson.MapGet("/getLesson", (HttpContext c, Guid lessonId) => Api.Ok(store.GetLesson(Api.Who(c), lessonId))).Token();
lesson.MapGet("/getLessonResults", (HttpContext c, Guid lessonId) => Api.Ok(store.LessonResults(Api.Who(c), lessonId))).Token();

// ---- schedule ----
app.MapGet("/api/v2/schedule/getSchedule", (HttpContext c, string startLong, string finishLong) =>
    Api.Ok(store.Schedule(Api.Who(c), Json.ParseTime(startLong) ?? throw Api.Missing("startLong"), Json.ParseTime(finishLong) ?? throw Api.Missing("finishLong")))).Token();
app.MapPost("/api/v2/schedule/getScheduleByLimit", (HttpContext c, BoundaryRequest request) => Api.Ok(store.ScheduleByLimit(Api.Who(c), request))).Token();

// ---- tests ----
var test = app.MapGroup("/api/v2/test");
test.MapGet("/listTests", (HttpContext c, int? testType) => Api.Ok(store.ListTests(Api.Who(c), testType ?? 0))).Token();
test.MapGet("/getTest", (HttpContext c, Guid testId) => Api.Ok(store.GetTest(Api.Who(c), testId))).Token();
test.MapPut("/submitTest", (HttpContext c, SubmitTestRequest request) => Api.Ok(store.SubmitTest(Api.Who(c), request))).Token();
test.MapGet("/getTestResults", (HttpContext c, Guid appliedTestId) => Api.Ok(store.TestResults(Api.Who(c), appliedTestId))).Token();
test.MapGet("/listTestResultsForSelf", (HttpContext c, Guid? testId) => Api.Ok(store.TestResultsForSelf(Api.Who(c), testId))).Token();

app.MapHub<TrackerHub>("/api/v2/test_tracker");
app.MapFallback((HttpContext c) => Api.Error(404, Codes.EntityNotFound, $"no route {c.Request.Method} {c.Request.Path}"));

var student = store.Users.Values.FirstOrDefault(u => store.Roles.Values.Any(r => r.UserId == u.Id && r.Type == RoleType.Student));
Console.WriteLine($"Campus API V2 stand-in: {store.Lessons.Count} lessons, {store.Tests.Count} tests, {store.Homeworks.Count} homeworks from {seedPath}");
if (student != null) Console.WriteLine($"Student {student.FirstName} {student.LastName}: phone {student.Phone}; the SMS code is printed here on each requestCode.");
app.Run();

/// <summary>Reply helpers and the token check put on each route.</summary>
public static class Api
{
    public const string CallerKey = "caller";

    public static IResult Ok(object data) => Results.Json(new Envelope(true, data), Json.Options);
    public static IResult Error(int status, int code, string message) =>
        Results.Json(new Envelope(false, null, new ErrorBody(message, code)), Json.Options, statusCode: status);
    public static ApiException Missing(string name) => ApiException.Bad(Codes.FieldMissing, $"'{name}' is missing");
    public static Caller Who(HttpContext c) => (Caller)c.Items[CallerKey];

    public static string Bearer(HttpContext c)
    {
        var h = c.Request.Headers.Authorization.ToString();
        return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && h.Length > 7 ? h[7..].Trim() : null;
    }

    /// <summary>A body that may be absent (the client sends none when its argument is null).</summary>
    public static async Task<T> Body<T>(HttpContext c) where T : class
    {
        using var reader = new StreamReader(c.Request.Body);
        var text = await reader.ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? null : JsonSerializer.Deserialize<T>(text, Json.Options);
    }

    /// <summary>The route needs a token of one of the kinds (a role token unless said otherwise); anything else is a 401.</summary>
    public static RouteHandlerBuilder Token(this RouteHandlerBuilder b, bool pre = false, bool role = true) => b.AddEndpointFilter(async (ctx, next) =>
    {
        var http = ctx.HttpContext;
        var caller = Tokens.Read(Bearer(http), http.RequestServices.GetRequiredService<Store>());
        var ok = caller != null && (caller.TokenType == Tokens.PreAuthType ? pre : role);
        if (!ok) return Error(401, Codes.Unauthorized, caller == null ? "a valid token is needed" : $"a {caller.TokenType} token is not accepted here");
        http.Items[CallerKey] = caller;
        return await next(ctx);
    });
}

/// <summary>HS256 JWTs built by hand: exp (Unix s), tokenType ("pre-auth" / "role"), sub/userId and, on role tokens, roleId.</summary>
public static class Tokens
{
    public const string PreAuthType = "pre-auth", RoleType = "role";
    static readonly byte[] Key = Encoding.UTF8.GetBytes("campus-api-v2-stand-in-signing-key-not-a-secret");
    public static readonly TimeSpan PreAuthLife = TimeSpan.FromDays(1), RoleLife = TimeSpan.FromDays(30);

    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    static byte[] UnB64(string s) { s = s.Replace('-', '+').Replace('_', '/'); return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=')); }

    static string Make(JsonObject payload, TimeSpan life)
    {
        var now = DateTimeOffset.UtcNow;
        payload["iat"] = now.ToUnixTimeSeconds();
        payload["exp"] = (now + life).ToUnixTimeSeconds();
        payload["jti"] = Guid.NewGuid().ToString();
        var head = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
        var body = B64(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        return $"{head}.{body}.{B64(HMACSHA256.HashData(Key, Encoding.ASCII.GetBytes($"{head}.{body}")))}";
    }

    public static string PreAuth(Guid userId) => Make(new JsonObject { ["sub"] = userId.ToString(), ["userId"] = userId.ToString(), ["tokenType"] = PreAuthType }, PreAuthLife);

    public static string Role(Store.RoleRec r) => Make(new JsonObject
    {
        ["sub"] = r.UserId.ToString(), ["userId"] = r.UserId.ToString(), ["roleId"] = r.Id.ToString(), ["roleType"] = (int)r.Type, ["tokenType"] = RoleType,
    }, RoleLife);

    /// <summary>The caller of a signed, unexpired token whose user (and role) exist; null otherwise.</summary>
    public static Caller Read(string token, Store store)
    {
        try
        {
            var parts = (token ?? "").Split('.');
            if (parts.Length != 3) return null;
            var sig = HMACSHA256.HashData(Key, Encoding.ASCII.GetBytes($"{parts[0]}.{parts[1]}"));
            if (!CryptographicOperations.FixedTimeEquals(sig, UnB64(parts[2]))) return null;
            var p = JsonNode.Parse(UnB64(parts[1])).AsObject();
            if (p["exp"]?.GetValue<long>() is not long exp || exp < DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
            var type = p["tokenType"]?.GetValue<string>();
            var user = Guid.Parse(p["userId"].GetValue<string>());
            if (!store.Locked(() => store.Users.ContainsKey(user))) return null;
            if (type == PreAuthType) return new Caller(user, null, type);
            if (type != RoleType) return null;
            var role = store.Role(Guid.Parse(p["roleId"].GetValue<string>()));
            return role != null && role.UserId == user ? new Caller(user, role.Id, type) : null;
        }
        catch (Exception) { return null; }
    }
}
