/// <summary>
/// Relative endpoint paths for the remote API, grouped by area. Most are const, but the two
/// progress paths are static fields and can be reassigned at runtime. Some paths start with a slash
/// and others do not.
/// </summary>
public static class RemoteURL
{
    public const string LOGIN = "api/Auth/Login";
    public const string LOGIN_BY_EMAIL = "/api/Auth/login-by-email";


    public const string USER = "api/User/";
    public const string USER_UUID = "api/User/uuid";
    public const string USER_CODE = "api/User/all-by-code";

    public const string TEACHER_REQUEST = "api/teacher-tool/TeacherInvites";

    public const string PROFILE = "api/Profile/";

    public const string USER_RESET_PWD_TOKEN = "api/PasswordReset/request";
    public const string USER_RESET_PWD = "api/PasswordReset/reset";
    public const string USER_RESET_TRY = "api/PasswordReset/validate";

    public static string USER_PROGRESS = "/api/Progress/progress";
    public static string USER_PROGRESS_POST = "/api/Progress";

}
