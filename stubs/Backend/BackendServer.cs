// Stand-in for the game's server: the routes the game calls (RemoteURL, RemoteRepository,
// TeachersToolDataRepository, TeacherToolStudentDataRepository) in the shapes the code sends and reads,
// and the static data folder under /content/.
//
// Shapes:
// - Calls made through HttpSharpHttpClient (RestSharp 106) read ApiResponse<T>
//   {status, message, data, error{errorCode, errorMessage, details}}; RestSharp reads the body whatever
//   the HTTP status, so errors carry a 4xx status and the error object, and success has error null.
// - api/teacher-tool/* is called with Proyecto26 RestClient and Newtonsoft: raw objects and arrays, in the
//   field names of the client's model classes (TeachersTool/Model), which the client serializes as is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public static class BackendServer
    {
        public const string DefaultUrls = "http://127.0.0.1:5080";

        /// <summary>Raised for each mail the server would send (address, text), e.g. a password-reset token.</summary>
        public static event Action<string, string> MailSent;

        /// <summary>What the game sent to the learning record store under xapi/ (method, resource, query, body).</summary>
        private static readonly System.Collections.Concurrent.ConcurrentQueue<JsonObject> ExperienceApiRecords = new System.Collections.Concurrent.ConcurrentQueue<JsonObject>();

        /// <summary>
        /// Options: <c>--urls URL</c> (default http://127.0.0.1:5080), <c>--data DIR</c> (folder of the state
        /// file, default ./backend-data), <c>--content DIR</c> (folder served under /content/, default the
        /// Data folder beside the program).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            args ??= new string[0];
            var options = new ConfigurationBuilder().AddCommandLine(args).Build();
            var urls = options["urls"];
            var dataDir = Path.GetFullPath(options["data"] ?? Path.Combine(Directory.GetCurrentDirectory(), "backend-data"));
            var contentDir = Path.GetFullPath(options["content"] ?? Path.Combine(AppContext.BaseDirectory, "Data"));
            Directory.CreateDirectory(contentDir);

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.WebHost.UseUrls(string.IsNullOrWhiteSpace(urls) ? DefaultUrls : urls);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

            var app = builder.Build();
            var store = new BackendStore(dataDir);
            app.Logger.LogInformation("Backend stand-in: state {File}, content {Content}", store.FilePath, contentDir);

            // The client joins base URL and route naively: tolerate doubled and trailing slashes.
            app.Use((ctx, next) =>
            {
                var path = ctx.Request.Path.Value;
                if (!string.IsNullOrEmpty(path))
                {
                    var fixedPath = Regex.Replace(path, "/{2,}", "/");
                    if (fixedPath.Length > 1 && fixedPath.EndsWith("/")) fixedPath = fixedPath.TrimEnd('/');
                    if (fixedPath.Length == 0) fixedPath = "/";
                    if (fixedPath != path) ctx.Request.Path = new PathString(fixedPath);
                }
                return next(ctx);
            });
            app.UseStaticFiles(new StaticFileOptions
            {
                RequestPath = "/content",
                FileProvider = new PhysicalFileProvider(contentDir),
                ServeUnknownFileTypes = true,
                DefaultContentType = "application/octet-stream",
            });
            app.UseRouting();

            new Routes(store, app.Logger).Map(app);
            GoogleClassroomStandIn.Map(app);
            return app;
        }

        /// <summary>The stand-in sends no mail: it prints it to the console and raises MailSent.</summary>
        internal static void SendMail(string to, string text)
        {
            Console.WriteLine($"[Backend mail] To: {to}: {text}");
            MailSent?.Invoke(to, text);
        }

        private class Routes
        {
            private readonly BackendStore _store;
            private readonly ILogger _log;
            private BackendState S => _store.State;

            public Routes(BackendStore store, ILogger log)
            {
                _store = store;
                _log = log;
            }

            public void Map(IEndpointRouteBuilder app)
            {
                // ---- Accounts (RemoteRepository, ApiResponse<T>) ----
                app.MapPost("api/Auth/Login", WithBody(Login));
                app.MapPost("api/Auth/login-by-email/{email}", (string email) => LoginByEmail(email));
                app.MapGet("api/User/uuid", (HttpContext ctx) => UserUuid(ctx));
                app.MapGet("api/User/all-by-code", (HttpContext ctx) => AllByCode(ctx.Request.Query["code"]));
                app.MapPost("api/User", WithBody(CreateUser));
                app.MapGet("api/User/{id}", (string id) => GetUser(id));
                app.MapDelete("api/User/{id}", (string id) => DeleteUser(id));
                app.MapPost("api/Profile", WithBody(SaveProfile));
                app.MapGet("api/Profile/{id}", (string id) => GetProfile(id));
                app.MapPost("api/Progress", WithBody(SaveProgress));
                app.MapGet("api/Progress/progress/{id}/{programme}", (string id, string programme) => GetProgress(id, programme));
                app.MapPost("api/PasswordReset/request", WithBody(ResetRequest));
                app.MapPost("api/PasswordReset/validate", WithBody(ResetValidate));
                app.MapPost("api/PasswordReset/reset", WithBody(ResetPassword));

                // ---- Teachers' tool (Proyecto26 / Newtonsoft, raw shapes) ----
                var tt = app.MapGroup("api/teacher-tool");
                tt.MapGet("TeacherData/{guid}", (string guid) => TeacherData(guid));
                tt.MapGet("Progress/studentProgress/{id}", (string id) => StudentProgress(id));
                tt.MapPost("Progress", WithBody(PostStudentProgress));
                tt.MapPost("Classes", WithBody(PostClass));
                tt.MapDelete("Classes", (HttpContext ctx) => DeleteClass(ctx.Request.Query["classId"]));
                tt.MapGet("Classes/byClassId/{classId}", (string classId) => ClassById(classId));
                tt.MapPost("ClassesAndUsers", WithBody(PostClassUser));
                tt.MapDelete("ClassesAndUsers", (HttpContext ctx) => DeleteClassUsers(ctx.Request.Query["classId"], ctx.Request.Query["studentId"]));
                tt.MapGet("ClassesAndUsers/byUserId/{id}", (string id) => Read(() => Raw(Json.Array(S.ClassUsers.Where(l => Json.Same(Json.Str(l, "userUuid"), id))))));
                tt.MapGet("ClassesAndUsers/byClassId/{classId}", (string classId) => Read(() => Raw(Json.Array(S.ClassUsers.Where(l => Json.Same(Json.Str(l, "classUuid"), classId))))));
                tt.MapPost("TeacherInvites", WithBody(PostInvite));
                tt.MapDelete("TeacherInvites", (HttpContext ctx) => DeleteWhere(S.Invites, "uuid", ctx.Request.Query["uuid"]));
                tt.MapPost("Task", WithBody(b => PutTask(b, null)));
                tt.MapPut("Task/{uuid}", async (HttpContext ctx) => await PutTask(await Body(ctx), (string)ctx.Request.RouteValues["uuid"]).ExecuteAsync(ctx));
                tt.MapDelete("Task", (HttpContext ctx) => DeleteWhere(S.Tasks, "uuid", ctx.Request.Query["uuid"]));
                tt.MapGet("Task/byClassId/{classId}", (string classId) => Read(() => Raw(Json.Array(S.Tasks.Where(t => Json.Same(Json.Str(t, "classId"), classId))))));
                tt.MapPost("UserRates", WithBody(PostRate));

                // ---- Learning record store (xAPI): statements, states and agent profiles, kept as sent; GET statements lists them ----
                app.MapMethods("xapi/{**resource}", new[] { "POST", "PUT" }, async (HttpContext ctx) =>
                {
                    using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
                    ExperienceApiRecords.Enqueue(new JsonObject
                    {
                        ["method"] = ctx.Request.Method, ["resource"] = (string)ctx.Request.RouteValues["resource"],
                        ["query"] = ctx.Request.QueryString.Value, ["body"] = await reader.ReadToEndAsync(),
                    });
                    return Results.NoContent();
                });
                app.MapGet("xapi/statements", () => Raw(new JsonObject { ["statements"] = Json.Array(ExperienceApiRecords
                    .Where(r => (string)r["method"] == "POST" && (string)r["resource"] == "statements").Select(r => JsonNode.Parse((string)r["body"]) as JsonObject)) }));
            }

            // ================= responses =================

            /// <summary>A handler of the JSON body. (An async lambda returning an IResult would bind as a
            /// RequestDelegate and drop the result, so the result is executed here.)</summary>
            private static RequestDelegate WithBody(Func<JsonObject, IResult> handler) =>
                async ctx => await handler(await Body(ctx)).ExecuteAsync(ctx);

            private static IResult Raw(JsonNode node, int status = 200) =>
                Results.Text(node == null ? "null" : node.ToJsonString(BackendStore.ResponseOptions), "application/json", Encoding.UTF8, status);

            private static IResult Api(int status, string message, JsonNode data, JsonObject error) =>
                Raw(new JsonObject { ["status"] = status, ["message"] = message, ["data"] = data, ["error"] = error }, status);

            private static IResult Ok(JsonNode data, string message = "OK") => Api(200, message, data, null);

            private static IResult Fail(int status, string code, string message, JsonNode data = null) =>
                Api(status, message, data, new JsonObject { ["errorCode"] = code, ["errorMessage"] = message, ["details"] = null });

            private static IResult TtError(int status, string message) => Raw(new JsonObject { ["error"] = message }, status);

            private static async Task<JsonObject> Body(HttpContext ctx)
            {
                using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
                var text = await reader.ReadToEndAsync();
                if (string.IsNullOrWhiteSpace(text)) return null;
                try { return JsonNode.Parse(text) as JsonObject; }
                catch (JsonException) { return null; }
            }

            /// <summary>Runs a change under the lock and saves the state after it.</summary>
            private IResult Change(Func<IResult> change)
            {
                lock (_store.Lock)
                {
                    var result = change();
                    _store.Save();
                    return result;
                }
            }

            private IResult Read(Func<IResult> read)
            {
                lock (_store.Lock) return read();
            }

            private const string NoSuchEmail = "Користувача з таким Email не знайдено";

            private UserRecord FindByEmail(string email) =>
                string.IsNullOrWhiteSpace(email) ? null : S.Users.Values.FirstOrDefault(u => Json.Same(u.email, email));

            private UserRecord FindUser(string id) =>
                id != null && S.Users.TryGetValue(Json.Key(id), out var u) ? u : null;

            private static JsonObject UserJson(UserRecord u) => new JsonObject
            {
                ["uuid"] = u.uuid, ["email"] = u.email, ["role"] = u.role, ["username"] = u.username, ["code"] = u.code,
            };

            private string IssueToken(UserRecord u)
            {
                var token = Json.NewToken();
                S.Tokens[token] = Json.Key(u.uuid);
                return token;
            }

            // ================= accounts =================

            private IResult Login(JsonObject body) => Change(() =>
            {
                var email = Json.Str(body, "email");
                var password = Json.Str(body, "password");
                if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
                    return Fail(400, "BadRequest", "Введіть Email і пароль");
                var user = FindByEmail(email);
                if (user == null) return Fail(401, "WE", NoSuchEmail);
                if (user.passwordHash == null || user.passwordHash != Json.HashPassword(user.uuid, password))
                    return Fail(401, "WP", "Неправильний пароль");
                return Ok(new JsonObject { ["token"] = IssueToken(user) });
            });

            private IResult LoginByEmail(string email) => Change(() =>
            {
                var user = FindByEmail(email);
                if (user == null) return Fail(404, "WE", NoSuchEmail);
                return Ok(new JsonObject { ["token"] = IssueToken(user) });
            });

            private IResult UserUuid(HttpContext ctx) => Read(() =>
            {
                string header = ctx.Request.Headers.Authorization;
                var token = header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                    ? header.Substring(7).Trim() : null;
                if (string.IsNullOrEmpty(token) || !S.Tokens.TryGetValue(token, out var id) || FindUser(id) == null)
                    return Fail(401, "Unauthorized", "Недійсний токен авторизації");
                return Ok(new JsonObject { ["uuid"] = FindUser(id).uuid });
            });

            private IResult AllByCode(string code) => Read(() =>
            {
                if (string.IsNullOrWhiteSpace(code)) return Fail(400, "BadRequest", "Код не вказано");
                var list = new JsonArray();
                foreach (var u in S.Users.Values.Where(u => Json.Same(u.code, code)))
                {
                    list.Add(S.Profiles.TryGetValue(Json.Key(u.uuid), out var p)
                        ? Json.Clone(p)
                        : new JsonObject { ["uuid"] = u.uuid, ["name"] = u.username });
                }
                return Ok(list);
            });

            /// <summary>
            /// UserCreateDTO {Uuid, Email, Password, Role, Username, Code}. The game posts every local profile
            /// again at each sync, so a known uuid is updated (its password kept); another uuid with the same
            /// e-mail is refused.
            /// </summary>
            private IResult CreateUser(JsonObject body) => Change(() =>
            {
                var uuid = Json.Str(body, "uuid");
                var email = Json.Str(body, "email")?.Trim();
                var password = Json.Str(body, "password");
                if (string.IsNullOrWhiteSpace(uuid)) return Fail(400, "BadRequest", "uuid не вказано");
                if (string.IsNullOrWhiteSpace(email)) return Fail(400, "BadRequest", "Email не вказано");
                var other = FindByEmail(email);
                if (other != null && Json.Key(other.uuid) != Json.Key(uuid))
                    return Fail(409, "EmailTaken", "Користувач з таким Email вже існує");

                var user = FindUser(uuid);
                var created = user == null;
                if (created)
                {
                    user = new UserRecord { uuid = uuid.Trim() };
                    S.Users[Json.Key(uuid)] = user;
                }
                user.email = email;
                user.role = Json.Str(body, "role") ?? user.role;
                user.username = Json.Str(body, "username") ?? user.username;
                user.code = Json.Str(body, "code") ?? user.code;
                if (user.passwordHash == null && !string.IsNullOrEmpty(password))
                    user.passwordHash = Json.HashPassword(user.uuid, password);
                return Ok(user.uuid, created ? "Created" : "Updated");
            });

            private IResult GetUser(string id) => Read(() =>
            {
                var user = FindUser(id);
                return user == null ? Fail(404, "NotFound", "Користувача не знайдено") : Ok(UserJson(user));
            });

            private IResult DeleteUser(string id) => Change(() =>
            {
                var user = FindUser(id);
                if (user == null) return Fail(404, "NotFound", "Користувача не знайдено");
                var key = Json.Key(user.uuid);
                S.Users.Remove(key);
                S.Profiles.Remove(key);
                foreach (var k in S.Progress.Keys.Where(k => k.StartsWith(key + "/")).ToList()) S.Progress.Remove(k);
                foreach (var k in S.Tokens.Where(kv => kv.Value == key).Select(kv => kv.Key).ToList()) S.Tokens.Remove(k);
                foreach (var k in S.ResetTokens.Where(kv => kv.Value == key).Select(kv => kv.Key).ToList()) S.ResetTokens.Remove(k);
                S.ClassUsers.RemoveAll(l => Json.Same(Json.Str(l, "userUuid"), key));
                S.Invites.RemoveAll(i => Json.Same(Json.Str(i, "studentUuid"), key) || Json.Same(Json.Str(i, "teacherUuid"), key));
                S.UserRates.RemoveAll(r => Json.Same(Json.Str(r, "studentId"), key));
                S.StudentProgress.RemoveAll(p => Json.Same(Json.Str(p, "StudentId"), key));
                return Ok(user.uuid, "Deleted");
            });

            /// <summary>ProfileDTO, kept as sent and read back as RemoteProfileDTO.</summary>
            private IResult SaveProfile(JsonObject body) => Change(() =>
            {
                var uuid = Json.Str(body, "uuid");
                if (string.IsNullOrWhiteSpace(uuid)) return Fail(400, "BadRequest", "uuid не вказано");
                if (FindUser(uuid) == null) return Fail(404, "NotFound", "Користувача не знайдено");
                var created = !S.Profiles.ContainsKey(Json.Key(uuid));
                S.Profiles[Json.Key(uuid)] = Json.Clone(body);
                return Ok(uuid, created ? "Created" : "Updated");
            });

            private IResult GetProfile(string id) => Read(() =>
                S.Profiles.TryGetValue(Json.Key(id), out var p) ? Ok(Json.Clone(p)) : Fail(404, "NotFound", "Профіль не знайдено"));

            /// <summary>UserProgressSaveRequest {UserId, Progress (JSON string), Programme ("Math" | "Reading")}.</summary>
            private IResult SaveProgress(JsonObject body) => Change(() =>
            {
                var userId = Json.Str(body, "userId");
                var programme = Json.Str(body, "programme");
                var progress = Json.Str(body, "progress");
                if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(programme) || progress == null)
                    return Fail(400, "BadRequest", "UserId, Programme і Progress обов'язкові");
                if (FindUser(userId) == null) return Fail(404, "NotFound", "Користувача не знайдено");
                S.Progress[Json.Key(userId) + "/" + Json.Key(programme)] = progress;
                return Ok(userId, "Saved");
            });

            private IResult GetProgress(string id, string programme) => Read(() =>
                S.Progress.TryGetValue(Json.Key(id) + "/" + Json.Key(programme), out var p)
                    ? Ok(p)
                    : Fail(404, "NotFound", "Прогрес не знайдено"));

            private IResult ResetRequest(JsonObject body) => Change(() =>
            {
                var user = FindByEmail(Json.Str(body, "email"));
                if (user == null) return Fail(404, "WE", NoSuchEmail);
                var key = Json.Key(user.uuid);
                foreach (var k in S.ResetTokens.Where(kv => kv.Value == key).Select(kv => kv.Key).ToList()) S.ResetTokens.Remove(k);
                string code;
                do code = Json.NewResetCode(); while (S.ResetTokens.ContainsKey(code));
                S.ResetTokens[code] = key;
                SendMail(user.email, "password reset token: " + code);
                return Ok("Токен надіслано на " + user.email);
            });

            private IResult ResetValidate(JsonObject body) => Read(() =>
            {
                var token = Json.Str(body, "token")?.Trim();
                return token != null && S.ResetTokens.ContainsKey(token)
                    ? Ok(true)
                    : Fail(400, "WT", "Неправильний токен", false);
            });

            private IResult ResetPassword(JsonObject body) => Change(() =>
            {
                var token = Json.Str(body, "token")?.Trim();
                var password = Json.Str(body, "password");
                if (token == null || !S.ResetTokens.TryGetValue(token, out var id) || FindUser(id) == null)
                    return Fail(400, "WT", "Неправильний токен");
                if (string.IsNullOrEmpty(password)) return Fail(400, "BadRequest", "Пароль не вказано");
                var user = FindUser(id);
                user.passwordHash = Json.HashPassword(user.uuid, password);
                S.ResetTokens.Remove(token);
                return Ok("Пароль змінено");
            });

            // ================= teachers' tool =================

            /// <summary>
            /// TeachersData for one teacher: the classes the teacher is linked to (ClassManagerView links the
            /// teacher to each class it creates), their links and homework, the teacher's invites, and the
            /// users, profiles, progress and rates of everyone in them.
            /// </summary>
            private IResult TeacherData(string guid) => Read(() =>
            {
                var classIds = S.ClassUsers.Where(l => Json.Same(Json.Str(l, "userUuid"), guid))
                    .Select(l => Json.Key(Json.Str(l, "classUuid"))).Where(c => c != null).ToHashSet();
                var links = S.ClassUsers.Where(l => classIds.Contains(Json.Key(Json.Str(l, "classUuid")))).ToList();
                var invites = S.Invites.Where(i => Json.Same(Json.Str(i, "teacherUuid"), guid)).ToList();
                var members = links.Select(l => Json.Key(Json.Str(l, "userUuid")))
                    .Concat(invites.Select(i => Json.Key(Json.Str(i, "studentUuid"))))
                    .Append(Json.Key(guid)).Where(m => m != null).ToHashSet();
                var students = new HashSet<string>(members);
                students.Remove(Json.Key(guid));

                var data = new JsonObject
                {
                    ["Users"] = new JsonArray(members.Select(FindUser).Where(u => u != null).Select(u => (JsonNode)UserJson(u)).ToArray()),
                    ["Profiles"] = Json.Array(members.Where(S.Profiles.ContainsKey).Select(m => S.Profiles[m])),
                    ["Classes"] = Json.Array(S.Classes.Where(c => classIds.Contains(Json.Key(Json.Str(c, "ClassId"))))),
                    ["ClassesAndUsers"] = Json.Array(links),
                    ["TeacherInvites"] = Json.Array(invites),
                    ["Progress"] = Json.Array(S.StudentProgress.Where(p => students.Contains(Json.Key(Json.Str(p, "StudentId"))))),
                    ["Homework"] = Json.Array(S.Tasks.Where(t => classIds.Contains(Json.Key(Json.Str(t, "classId"))))),
                    ["UserRates"] = Json.Array(S.UserRates.Where(r => students.Contains(Json.Key(Json.Str(r, "studentId"))))),
                };
                return Raw(data);
            });

            /// <summary>A stored ProgressDataDTO in its wire form ProgressDTO {uuid, studentId, programmeId, data (JSON string)}.</summary>
            private static JsonObject ProgressWire(JsonObject p) => new JsonObject
            {
                ["uuid"] = Json.Str(p, "uuid"),
                ["studentId"] = Json.Str(p, "StudentId"),
                ["programmeId"] = Json.Str(p, "ProgrammeId"),
                ["data"] = p.ToJsonString(),
            };

            private IResult StudentProgress(string id) => Read(() =>
                Raw(new JsonArray(S.StudentProgress.Where(p => Json.Same(Json.Str(p, "StudentId"), id))
                    .Select(p => (JsonNode)ProgressWire(p)).ToArray())));

            /// <summary>The client posts ProgressDataDTO {uuid, StudentId, ProgrammeId, Lessons}; one record per student and programme.</summary>
            private IResult PostStudentProgress(JsonObject body) => Change(() =>
            {
                var student = Json.Str(body, "StudentId");
                var programme = Json.Str(body, "ProgrammeId");
                if (string.IsNullOrWhiteSpace(student) || string.IsNullOrWhiteSpace(programme))
                    return TtError(400, "StudentId and ProgrammeId are required");
                var record = Json.Clone(body);
                var index = S.StudentProgress.FindIndex(p => Json.Same(Json.Str(p, "StudentId"), student) && Json.Same(Json.Str(p, "ProgrammeId"), programme));
                if (index >= 0)
                {
                    if (string.IsNullOrEmpty(Json.Str(record, "uuid"))) Json.Set(record, "uuid", Json.Str(S.StudentProgress[index], "uuid"));
                    S.StudentProgress[index] = record;
                }
                else
                {
                    if (string.IsNullOrEmpty(Json.Str(record, "uuid"))) Json.Set(record, "uuid", Guid.NewGuid().ToString());
                    S.StudentProgress.Add(record);
                }
                return Raw(ProgressWire(record));
            });

            /// <summary>ClassDTO {uuid, ClassId, Name, StartFromLessons}, replaced by ClassId.</summary>
            private IResult PostClass(JsonObject body) => Change(() =>
            {
                var classId = Json.Str(body, "ClassId") ?? Json.Str(body, "uuid");
                if (string.IsNullOrWhiteSpace(classId)) return TtError(400, "ClassId is required");
                var record = Json.Clone(body);
                if (Json.Str(record, "ClassId") == null) Json.Set(record, "ClassId", classId);
                if (Json.Str(record, "uuid") == null) Json.Set(record, "uuid", classId);
                S.Classes.RemoveAll(c => Json.Same(Json.Str(c, "ClassId"), classId));
                S.Classes.Add(record);
                return Raw(Json.Clone(record));
            });

            /// <summary>Removes the class and, as it can no longer be read, its links and homework.</summary>
            private IResult DeleteClass(string classId) => Change(() =>
            {
                if (string.IsNullOrWhiteSpace(classId)) return TtError(400, "classId is required");
                var removed = S.Classes.RemoveAll(c => Json.Same(Json.Str(c, "ClassId"), classId));
                if (removed == 0) return TtError(404, "class not found");
                S.ClassUsers.RemoveAll(l => Json.Same(Json.Str(l, "classUuid"), classId));
                S.Tasks.RemoveAll(t => Json.Same(Json.Str(t, "classId"), classId));
                return Raw(new JsonObject { ["deleted"] = removed });
            });

            private IResult ClassById(string classId) => Read(() =>
            {
                var c = S.Classes.FirstOrDefault(x => Json.Same(Json.Str(x, "ClassId"), classId));
                return c == null ? TtError(404, "class not found") : Raw(Json.Clone(c));
            });

            /// <summary>
            /// The client posts PostClassUserDTO {uuid, classId, studentId} and reads ClassUser
            /// {uuid, classUuid, userUuid}; a ClassUser body is accepted too.
            /// </summary>
            private IResult PostClassUser(JsonObject body) => Change(() =>
            {
                var classId = Json.Str(body, "classId") ?? Json.Str(body, "classUuid");
                var userId = Json.Str(body, "studentId") ?? Json.Str(body, "userUuid");
                if (string.IsNullOrWhiteSpace(classId) || string.IsNullOrWhiteSpace(userId))
                    return TtError(400, "classId and studentId are required");
                var existing = S.ClassUsers.FirstOrDefault(l => Json.Same(Json.Str(l, "classUuid"), classId) && Json.Same(Json.Str(l, "userUuid"), userId));
                if (existing != null) return Raw(Json.Clone(existing));
                var link = new JsonObject
                {
                    ["uuid"] = Json.Str(body, "uuid") ?? Guid.NewGuid().ToString(),
                    ["classUuid"] = classId,
                    ["userUuid"] = userId,
                };
                S.ClassUsers.Add(link);
                return Raw(Json.Clone(link));
            });

            private IResult DeleteClassUsers(string classId, string studentId) => Change(() =>
            {
                if (string.IsNullOrWhiteSpace(classId)) return TtError(400, "classId is required");
                var removed = S.ClassUsers.RemoveAll(l => Json.Same(Json.Str(l, "classUuid"), classId)
                    && (string.IsNullOrEmpty(studentId) || Json.Same(Json.Str(l, "userUuid"), studentId)));
                return Raw(new JsonObject { ["deleted"] = removed });
            });

            /// <summary>TeacherRequestDTO {studentUuid, teacherUuid} (RemoteRepository) or TeacherInvite; one per pair.</summary>
            private IResult PostInvite(JsonObject body) => Change(() =>
            {
                var student = Json.Str(body, "studentUuid");
                var teacher = Json.Str(body, "teacherUuid");
                if (string.IsNullOrWhiteSpace(student) || string.IsNullOrWhiteSpace(teacher))
                    return TtError(400, "studentUuid and teacherUuid are required");
                var existing = S.Invites.FirstOrDefault(i => Json.Same(Json.Str(i, "studentUuid"), student) && Json.Same(Json.Str(i, "teacherUuid"), teacher));
                if (existing != null) return Raw(Json.Clone(existing));
                var invite = new JsonObject
                {
                    ["uuid"] = Json.Str(body, "uuid") ?? Guid.NewGuid().ToString(),
                    ["teacherUuid"] = teacher,
                    ["studentUuid"] = student,
                };
                S.Invites.Add(invite);
                return Raw(Json.Clone(invite));
            });

            /// <summary>TaskDTO, replaced by uuid (POST and PUT Task/{uuid} alike: the client re-posts a task to flip isSent).</summary>
            private IResult PutTask(JsonObject body, string uuid) => Change(() =>
            {
                if (body == null) return TtError(400, "task body is required");
                var record = Json.Clone(body);
                uuid ??= Json.Str(record, "uuid");
                if (string.IsNullOrWhiteSpace(uuid)) uuid = Guid.NewGuid().ToString();
                Json.Set(record, "uuid", uuid);
                var index = S.Tasks.FindIndex(t => Json.Same(Json.Str(t, "uuid"), uuid));
                if (index >= 0) S.Tasks[index] = record; else S.Tasks.Add(record);
                return Raw(Json.Clone(record));
            });

            private IResult PostRate(JsonObject body) => Change(() =>
            {
                if (body == null || string.IsNullOrWhiteSpace(Json.Str(body, "studentId"))) return TtError(400, "studentId is required");
                var record = Json.Clone(body);
                var uuid = Json.Str(record, "uuid");
                if (string.IsNullOrWhiteSpace(uuid)) Json.Set(record, "uuid", uuid = Guid.NewGuid().ToString());
                S.UserRates.RemoveAll(r => Json.Same(Json.Str(r, "uuid"), uuid));
                S.UserRates.Add(record);
                return Raw(Json.Clone(record));
            });

            private IResult DeleteWhere(List<JsonObject> list, string field, string value) => Change(() =>
            {
                if (string.IsNullOrWhiteSpace(value)) return TtError(400, field + " is required");
                var removed = list.RemoveAll(x => Json.Same(Json.Str(x, field), value));
                return removed == 0 ? TtError(404, "not found") : Raw(new JsonObject { ["deleted"] = removed });
            });
        }
    }
}
