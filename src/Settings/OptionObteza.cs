namespace DraveLia.MyProjectName.Settings;
/// <summary>
/// 对应json appsettings.json 的文件
/// </summary>
public class OptionObteza
{
    /// <summary>
    /// Section name for the service settings. The property initializers below are fallbacks used
    /// whenever a key is missing from the JSON file; Scope is a space-separated list of permission
    /// names.
    /// </summary>
    public const string Position = "OptionObteza";
    /// <summary>
    /// 对应 appsettings.json 中的 Url
    /// </summary>
    public string Url { get; set; } = "https://app.7shifts.com/oauth2/token";

    /// <summary>
    /// 对应 appsettings.json 中的 AppId
    /// </summary>
    public string AppId { get; set; } = "YOUR_APP_ID";

    /// <summary>
    /// 对应 appsettings.json 中的 AppKey
    /// </summary>
    public string AppKey { get; set; } = "YOUR_APP_KEY";

    /// <summary>
    /// 对应 appsettings.json 中的 ApiVersion
    /// </summary>
    public string ApiVersion { get; set; } = "2022-05-01";

    /// <summary>
    /// 对应 appsettings.json 中的 CompanyGuid
    /// </summary>
    public string CompanyGuid { get; set; } = "00000000-0000-0000-0000-000000000000";

    /// <summary>
    /// 对应 appsettings.json 中的 Scope
    /// </summary>
    public string Scope { get; set; } = "v1_access companies:read companies:write locations:read locations:write users:read users:write departments:read departments:write roles:read roles:write sales:read sales:write shifts:read shifts:write time_punches:read time_punches:write events:read events:write";

    /// <summary>
    /// 对应 7shifts平台的 UserName
    /// </summary>
    public string UserName { get; set; } = "admin";

    /// <summary>
    /// 对应 7shifts平台的 UserPassword
    /// </summary>
    public string UserPassword { get; set; } = "YOUR_PASSWORD";
}
