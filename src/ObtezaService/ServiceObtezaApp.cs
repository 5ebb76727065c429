/*
 * Typed async client for a remote HTTP API covering locations, departments, employees,
 * fingerprints, role assignments, daily service charge and tips, and sick-hour records. Each
 * public method builds a URL from the configured base address, serializes any request DTO with
 * Newtonsoft.Json and calls a private SendAsync overload. SendAsync gets its request from
 * RequestClientAsync, which first calls RequestTokenAsync for a bearer token cached in instance
 * fields until shortly before expiry. Responses are deserialized into DTOs or lists, with null
 * results replaced by an empty list, a new DTO or an exception depending on the method.
 */
using Obteza.TimeShifts.Organization;
using Obteza.TimeShifts.Organization.Dtos;
using IdentityModel.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.Settings;
using Newtonsoft.Json;
using Serilog;
using System.Net.Http;
using System.Text;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace DraveLia.MyProjectName.ObtezaService;

/// <summary>
/// ABP registers this as a singleton through ISingletonDependency, so one instance, its HttpClient
/// and its cached token are shared by every caller in the process.
/// </summary>
public class ServiceObtezaApp : ISingletonDependency
{
    readonly IServiceProvider _serviceProvider;
    readonly IConfiguration _configuration;
    /// <summary>
    /// Options value read once in the constructor; it supplies the base URL and every credential
    /// passed to the token endpoint.
    /// </summary>
    readonly OptionObteza _settings;

    /// <summary>
    /// Resolves configuration and OptionObteza options from the container; the null-forgiving
    /// operators mean a missing IOptions registration fails here when .Value is read on null.
    /// </summary>
    public ServiceObtezaApp(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _configuration = _serviceProvider.GetService<IConfiguration>()!;
        _settings = _serviceProvider.GetService<IOptions<OptionObteza>>()!.Value;
        // Field initializers run before the constructor body, so this assignment always replaces
        // the literal default on _baseUrl.
        _baseUrl = _settings.Url;
    }

    /// <summary>
    /// Last token fetched; it stays null until the first successful request, which forces the first
    /// call to reach the server even though _tokenExpiresTime starts at the current time.
    /// </summary>
    private TokenResponse _tokenResponse = default!;
    /// <summary>
    /// One HttpClient serves both token requests and API calls and lives as long as this singleton.
    /// </summary>
    private readonly HttpClient _httpClient = new();
    /// <summary>
    /// UTC moment after which the cached token is no longer reused.
    /// </summary>
    private DateTime _tokenExpiresTime = DateTime.UtcNow;

    readonly string _baseUrl = "https://localhost:44397";
    /// <summary>
    /// Returns the cached token while the current UTC time has not passed _tokenExpiresTime;
    /// otherwise performs a password-grant request and caches the result. The cache check ignores
    /// the arguments, so a call with different credentials still receives the cached token while it
    /// lasts.
    /// </summary>
    public async Task<TokenResponse> RequestTokenAsync(
        string address,
        string clientId,
        string clientSecret,
        string scope,
        string userName,
        string userPassword,
        CancellationToken cancellationToken = default)
    {
        if (_tokenResponse is not null && _tokenExpiresTime >= DateTime.UtcNow)
        { return _tokenResponse; }

        // Password grant: the client id and secret and a user name and password are all sent
        // together in one request.
        var tokenResponse = await _httpClient.RequestPasswordTokenAsync(new PasswordTokenRequest
        {
            Address = address,
            ClientId = clientId,
            ClientSecret = clientSecret,
            Scope = scope,
            UserName = userName,
            Password = userPassword
        }, cancellationToken);

        // Any error response becomes a BusinessException carrying the response's Error text, and
        // the previous cache entries are left untouched.
        if (tokenResponse.IsError)
        { throw new BusinessException(message: tokenResponse.Error!); }

        _tokenResponse = tokenResponse;
        // Example: ExpiresIn 3600 keeps the token for 3540 seconds. If ExpiresIn is 60 or less,
        // the expiry lands at or before now, so the next call fetches a new token.
        _tokenExpiresTime = DateTime.UtcNow.AddSeconds(tokenResponse.ExpiresIn - 60);//一分钟前过期
        return tokenResponse;
    }

    /// <summary>
    /// Fills every token-request argument from OptionObteza and appends /connect/token to the base
    /// URL; every API call in this class goes through this overload.
    /// </summary>
    public async Task<TokenResponse> RequestTokenAsync(
        CancellationToken cancellationToken = default)
    {
        var address = _baseUrl + "/connect/token";
        var clientId = _settings.AppId;
        var clientSecret = _settings.AppKey;
        var scope = _settings.Scope;
        var userName = _settings.UserName;
        var userPassword = _settings.UserPassword;
        return await RequestTokenAsync(address, clientId, clientSecret, scope, userName, userPassword, cancellationToken);
    }

    /// <summary>
    /// Builds but does not send a request carrying the bearer token and a JSON Accept header;
    /// because it fetches the token first, any API call can trigger a token request once the cache
    /// has expired.
    /// </summary>
    private async Task<HttpRequestMessage> RequestClientAsync(
        HttpMethod method,
        string requestUrl,
        CancellationToken cancellationToken = default)
    {
        TokenResponse result = await RequestTokenAsync(cancellationToken);
        // A token response without an access token is turned into a BusinessException using its
        // Error text.
        var accessToken = result.AccessToken ?? throw new BusinessException(message: result.Error!);

        var request = new HttpRequestMessage(method, requestUrl);
        request.Headers.Add("Authorization", $"Bearer {accessToken}");
        request.Headers.Add("Accept", "application/json");

        return request;
    }

    /// <summary>
    /// Sends a body-less request and returns the raw body; EnsureSuccessStatusCode throws
    /// HttpRequestException for any non-2xx status, so callers only ever receive success bodies.
    /// </summary>
    private async Task<string> SendAsync(
        HttpMethod method,
        string requestUrl,
        CancellationToken cancellationToken = default)
    {
        var request = await RequestClientAsync(method, requestUrl, cancellationToken);
        var response = await _httpClient.SendAsync(request, cancellationToken);

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadAsStringAsync(cancellationToken);
    }

    /// <summary>
    /// Adds JSON deserialization on top of the body-less SendAsync and logs every failure through
    /// Serilog. Timeout and cancellation exceptions are replaced by a plain Exception with a fixed
    /// message, so callers cannot catch them by their original type and the original message
    /// survives only in the log.
    /// </summary>
    private async Task<T?> SendAsync<T>(
        HttpMethod method,
        string requestUrl,
        CancellationToken cancellationToken = default)
    {
        try
        {
            return JsonConvert.DeserializeObject<T>(await SendAsync(method, requestUrl, cancellationToken));
        }
        catch (TimeoutException ex)
        {
            Log.Error(ex.Message);
            throw new Exception("SendAsync the operation timed out.");
        }
        catch (OperationCanceledException ex)
        {
            Log.Error(ex.Message);
            throw new Exception("SendAsync the operation was canceled.");
        }
        catch (Exception ex)
        {
            Log.Error(ex.Message);
            // A bare throw keeps the original exception and stack trace for everything other than
            // the two cases above.
            throw;
        }
    }

    /// <summary>
    /// Same as the body-less overload but attaches the string as a UTF-8 application/json body; the
    /// caller must pass JSON that is already serialized.
    /// </summary>
    private async Task<string> SendAsync(
        HttpMethod method,
        string requestUrl,
        string requestContent,
        CancellationToken cancellationToken = default)
    {
        var request = await RequestClientAsync(method, requestUrl, cancellationToken);

        request.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");

        var response = await _httpClient.SendAsync(request, cancellationToken);

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadAsStringAsync(cancellationToken);
    }

    /// <summary>
    /// Deserializes the response of the body-carrying call with none of the logging or exception
    /// rewrapping that the body-less generic overload applies.
    /// </summary>
    private async Task<T?> SendAsync<T>(
        HttpMethod method,
        string requestUrl,
        string requestContent,
        CancellationToken cancellationToken = default)
    {
        return JsonConvert.DeserializeObject<T>(await SendAsync(method, requestUrl, requestContent, cancellationToken));
    }

    /// <summary>
    /// Posts the DTO and returns the server's copy; a body that deserializes to null raises
    /// BusinessException instead of returning null.
    /// </summary>
    public async Task<LocationExtendDto> UploadLocationAsync(LocationExtendDto requestDto, CancellationToken cancellationToken = default)
    {
        var requestUrl = this._baseUrl + "/api/app/location/upload";
        var requestContent = JsonConvert.SerializeObject(requestDto);

        return await SendAsync<LocationExtendDto>(HttpMethod.Post, requestUrl, requestContent, cancellationToken)
            ?? throw new BusinessException("upload location fail.");
    }

    /// <summary>
    /// Example: companyId 5 with condition "a b" gives .../find-by/5?condition=a%20b, while a null
    /// or empty condition adds no query string. A null deserialization yields an empty list.
    /// </summary>
    public async Task<List<LocationExtendDto>> FindLocationByAsync(long companyId, string? condition = default, CancellationToken cancellationToken = default)
    {
        var requestUrl = $"{_baseUrl}/api/app/location/find-by/{companyId}{(string.IsNullOrEmpty(condition) ? string.Empty : "?condition=" + Uri.EscapeDataString(condition))}";
        var result = await SendAsync(HttpMethod.Get, requestUrl, cancellationToken);
        return JsonConvert.DeserializeObject<List<LocationExtendDto>>(result) ?? [];
    }

    public async Task<DepartmentExtendDto> UploadDepartmentAsync(DepartmentExtendDto requestDto, CancellationToken cancellationToken = default)
    {
        var requestUrl = this._baseUrl + "/api/app/department/upload";
        var requestContent = JsonConvert.SerializeObject(requestDto);
        return await SendAsync<DepartmentExtendDto>(HttpMethod.Post, requestUrl, requestContent, cancellationToken)
            ?? throw new BusinessException("upload department fail.");
    }

    /// <summary>
    /// Same URL scheme, escaping and empty-list fallback as FindLocationByAsync, applied to
    /// departments.
    /// </summary>
    public async Task<List<DepartmentExtendDto>> FindDepartmentByAsync(long companyId, string? condition = default, CancellationToken cancellationToken = default)
    {
        var requestUrl = $"{_baseUrl}/api/app/department/find-by/{companyId}{(string.IsNullOrEmpty(condition) ? string.Empty : "?condition=" + Uri.EscapeDataString(condition))}";
        var result = await SendAsync(HttpMethod.Get, requestUrl, cancellationToken);
        return JsonConvert.DeserializeObject<List<DepartmentExtendDto>>(result) ?? [];
    }

    /// <summary>
    /// Posts the serialized employee and returns the server's deserialized reply through the
    /// body-carrying generic SendAsync.
    /// </summary>
    public async Task<EmployeeExtendDto> UploadEmployeeAsync(EmployeeExtendDto requestDto, CancellationToken cancellationToken = default)
    {
        var requestUrl = _baseUrl + "/api/app/employee/upload";
        var requestContent = JsonConvert.SerializeObject(requestDto);
        return await SendAsync<EmployeeExtendDto>(HttpMethod.Post, requestUrl, requestContent, cancellationToken);
    }

    /// <summary>
    /// Same as UploadEmployeeAsync but targets the upload-extend endpoint.
    /// </summary>
    public async Task<EmployeeExtendDto> UploadEmployeeExtendAsync(EmployeeExtendDto requestDto, CancellationToken cancellationToken = default)
    {
        var requestUrl = _baseUrl + "/api/app/employee/upload-extend";
        var requestContent = JsonConvert.SerializeObject(requestDto);
        return await SendAsync<EmployeeExtendDto>(HttpMethod.Post, requestUrl, requestContent, cancellationToken);
    }

    /// <summary>
    /// Same optional condition query and empty-list fallback as the location and department
    /// lookups.
    /// </summary>
    public async Task<List<EmployeeExtendDto>> FindEmployeeByAsync(long companyId, string? condition = default, CancellationToken cancellationToken = default)
    {
        var requestUrl = $"{_baseUrl}/api/app/employee/find-by/{companyId}{(string.IsNullOrEmpty(condition) ? string.Empty : "?condition=" + Uri.EscapeDataString(condition))}";
        var result = await SendAsync(HttpMethod.Get, requestUrl, cancellationToken);
        return JsonConvert.DeserializeObject<List<EmployeeExtendDto>>(result) ?? [];
    }

    /// <summary>
    /// Posts a new fingerprint record; the response body is read but discarded, so only a
    /// non-success status surfaces, as HttpRequestException.
    /// </summary>
    public async Task CreateEmployeeFingerPrintAsync(EmployeeFingerPrintExtendDto requestDto, CancellationToken cancellationToken = default)
    {
        var requestUrl = this._baseUrl + "/api/app/employee-finger-print";
        var requestContent = JsonConvert.SerializeObject(requestDto);
        await SendAsync(HttpMethod.Post, requestUrl, requestContent, cancellationToken);
    }

    /// <summary>
    /// Uses the body-less generic SendAsync, so failures are logged and timeouts or cancellations
    /// are rewrapped there; a null result becomes an empty list.
    /// </summary>
    public async Task<List<EmployeeFingerPrintExtendDto>> GetAllFingerPrints(long companyId, CancellationToken cancellationToken = default)
    {
        var requestUrl = $"{_baseUrl}/api/app/employee-finger-print/find-all/{companyId}";
        return await SendAsync<List<EmployeeFingerPrintExtendDto>>(HttpMethod.Get, requestUrl, cancellationToken) ?? [];
    }

    /// <summary>
    /// Passes companyId and employeeId as query parameters and sends the GET through the
    /// body-carrying overload with an empty JSON object as content.
    /// </summary>
    public async Task<List<EmployeeFingerPrintExtendDto>> FindFingerPrintByAsync(long companyId, long employeeId, CancellationToken cancellationToken = default)
    {
        var requestUrl = $"{_baseUrl}/api/app/employee-finger-print/find-by?companyId={companyId}&employeeId={employeeId}";
        var requestContent = JsonConvert.SerializeObject(new { });
        var result = await SendAsync(HttpMethod.Get, requestUrl, requestContent, cancellationToken);
        return JsonConvert.DeserializeObject<List<EmployeeFingerPrintExtendDto>>(result) ?? [];
    }

    /// <summary>
    /// Like the fingerprint create, the response body is discarded and only a non-success status
    /// surfaces.
    /// </summary>
    public async Task UploadRoleAssignmentAsync(EmployeeRoleAssignmentExtendDto requestDto, CancellationToken cancellationToken = default)
    {
        var requestUrl = this._baseUrl + "/api/app/employee-role-assignment/upload";
        var requestContent = JsonConvert.SerializeObject(requestDto);
        await SendAsync(HttpMethod.Post, requestUrl, requestContent, cancellationToken);
    }

    /// <summary>
    /// Same optional condition query and empty-list fallback as the other find-by lookups.
    /// </summary>
    public async Task<List<EmployeeRoleAssignmentExtendDto>> FindRoleAssignmentByAsync(long companyId, string? condition = default, CancellationToken cancellationToken = default)
    {
        var requestUrl = $"{_baseUrl}/api/app/employee-role-assignment/find-by/{companyId}{(string.IsNullOrEmpty(condition) ? string.Empty : "?condition=" + Uri.EscapeDataString(condition))}";
        var result = await SendAsync(HttpMethod.Get, requestUrl, cancellationToken);
        return JsonConvert.DeserializeObject<List<EmployeeRoleAssignmentExtendDto>>(result) ?? [];
    }

    /// <summary>
    /// daily ServiceCharge AndTips
    /// </summary>
    public async Task CreateDailyServiceChargeAndTipsAsync(DailyServiceChargeAndTipsDto requestDto)
    {
        // No cancellation token is accepted, so the post runs with the default token; the response
        // body is discarded.
        var requestUrl = this._baseUrl + "/api/app/daily-service-charge-and-tips";
        var requestContent = JsonConvert.SerializeObject(requestDto);
        await SendAsync(HttpMethod.Post, requestUrl, requestContent);
    }

    /// <summary>
    /// Returns every daily row for one company, location and year, or an empty list when the body
    /// deserializes to null.
    /// </summary>
    public async Task<List<DailyServiceChargeAndTipsDto>> FindDailyServiceChargeAndTipsByYear(long companyId, long locationId, int year)
    {
        var requestUrl = $"{_baseUrl}/api/app/daily-service-charge-and-tips/find-by-year?companyId={companyId}&locationId={locationId}&year={year}";
        var result = await SendAsync(HttpMethod.Get, requestUrl);
        return JsonConvert.DeserializeObject<List<DailyServiceChargeAndTipsDto>>(result) ?? [];
    }

    /// <summary>
    /// Narrows the yearly lookup to one month through the find-by-month endpoint, with the same
    /// empty-list fallback.
    /// </summary>
    public async Task<List<DailyServiceChargeAndTipsDto>> FindDailyServiceChargeAndTipsByMonth(long companyId, long locationId, int year, int month)
    {
        var requestUrl = $"{_baseUrl}/api/app/daily-service-charge-and-tips/find-by-month?companyId={companyId}&locationId={locationId}&year={year}&month={month}";
        var result = await SendAsync(HttpMethod.Get, requestUrl);
        return JsonConvert.DeserializeObject<List<DailyServiceChargeAndTipsDto>>(result) ?? [];
    }

    /// <summary>
    /// Uses the find-by-week endpoint; the report-week lookup below reads the same week query key
    /// on a different path.
    /// </summary>
    public async Task<List<DailyServiceChargeAndTipsDto>> FindDailyServiceChargeAndTipsDtoByWeek(long companyId, long locationId, int year, int week)
    {
        var requestUrl = $"{_baseUrl}/api/app/daily-service-charge-and-tips/find-by-week?companyId={companyId}&locationId={locationId}&year={year}&week={week}";
        var result = await SendAsync(HttpMethod.Get, requestUrl);
        return JsonConvert.DeserializeObject<List<DailyServiceChargeAndTipsDto>>(result) ?? [];
    }

    /// <summary>
    /// 根据财务周查找
    /// </summary>
    public async Task<List<DailyServiceChargeAndTipsDto>> FindDailyServiceChargeAndTipsByReportWeek(long companyId, long locationId, int year, int week, CancellationToken cancellationToken = default)
    {
        // The report-week number is sent under the query key week; this is the only daily lookup
        // that accepts a cancellation token.
        var requestUrl = $"{_baseUrl}/api/app/daily-service-charge-and-tips/find-by-report-week?companyId={companyId}&locationId={locationId}&year={year}&week={week}";
        var result = await SendAsync(HttpMethod.Get, requestUrl, cancellationToken);
        return JsonConvert.DeserializeObject<List<DailyServiceChargeAndTipsDto>>(result) ?? [];
    }

    /// <summary>
    /// Returns one day's record; when the body deserializes to null a new DTO is returned whose IDs
    /// and amounts are all zero, so callers never receive null.
    /// </summary>
    public async Task<DailyServiceChargeAndTipsDto> FindDailyServiceChargeAndTipsByDay(long companyId, long locationId, int year, int month, int day)
    {
        var requestUrl = $"{_baseUrl}/api/app/daily-service-charge-and-tips/find-by-day?companyId={companyId}&locationId={locationId}&year={year}&month={month}&day={day}";
        var result = await SendAsync(HttpMethod.Get, requestUrl);
        return JsonConvert.DeserializeObject<DailyServiceChargeAndTipsDto>(result) ?? new DailyServiceChargeAndTipsDto();
    }

    /// <summary>
    /// Overload that also filters by shift count through the find-by-day-shifts endpoint, with the
    /// same zero-filled fallback.
    /// </summary>
    public async Task<DailyServiceChargeAndTipsDto> FindDailyServiceChargeAndTipsByDay(long companyId, long locationId, int year, int month, int day, int shifts)
    {
        var requestUrl = $"{_baseUrl}/api/app/daily-service-charge-and-tips/find-by-day-shifts?companyId={companyId}&locationId={locationId}&year={year}&month={month}&day={day}&shifts={shifts}";
        var result = await SendAsync(HttpMethod.Get, requestUrl);
        return JsonConvert.DeserializeObject<DailyServiceChargeAndTipsDto>(result) ?? new DailyServiceChargeAndTipsDto();
    }

    /// <summary>
    /// SickHoursPayPeriod
    /// </summary>
    public async Task CreateSickHoursPayPeriodAsync(SickHoursPayPeriodDto requestDto)
    {
        // Posts a sick-hours pay-period record without a cancellation token and discards the
        // response body.
        var requestUrl = this._baseUrl + "/api/app/sick-hours-pay-period";
        var requestContent = JsonConvert.SerializeObject(requestDto);
        await SendAsync(HttpMethod.Post, requestUrl, requestContent);
    }

    /// <summary>
    /// Returns every pay-period record for a company, location and year, or an empty list on a null
    /// deserialization.
    /// </summary>
    public async Task<List<SickHoursPayPeriodDto>> FindSickHoursPayPeriodByYear(long companyId, long locationId, int year, CancellationToken cancellationToken = default)
    {
        var requestUrl = $"{_baseUrl}/api/app/sickhours-payperiod/find-by-year?companyId={companyId}&locationId={locationId}&year={year}";
        var result = await SendAsync(HttpMethod.Get, requestUrl, cancellationToken);
        return JsonConvert.DeserializeObject<List<SickHoursPayPeriodDto>>(result) ?? [];
    }

    /// <summary>
    /// The single-record lookups from here on fall back to a new SickHoursPayPeriodDto when the
    /// body deserializes to null, so they never return null.
    /// </summary>
    public async Task<SickHoursPayPeriodDto> FindSickHoursPayPeriodByPayperiod(long companyId, long locationId, int year, int payPeriod)
    {
        var requestUrl = $"{_baseUrl}/api/app/sickhours-payperiod/find-by-payperiod?companyId={companyId}&locationId={locationId}&year={year}&payPeriod={payPeriod}";
        var result = await SendAsync(HttpMethod.Get, requestUrl);
        return JsonConvert.DeserializeObject<SickHoursPayPeriodDto>(result) ?? new SickHoursPayPeriodDto();
    }

    /// <summary>
    /// Same fallback as above, selecting one employee's record for a year.
    /// </summary>
    public async Task<SickHoursPayPeriodDto> FindSickHoursPayPeriodByEmployeeYear(long companyId, long locationId, long employeeId, int year)
    {
        var requestUrl = $"{_baseUrl}/api/app/sickhours-payperiod/find-by-employee-year?companyId={companyId}&locationId={locationId}&employeeId={employeeId}&year={year}";
        var result = await SendAsync(HttpMethod.Get, requestUrl);
        return JsonConvert.DeserializeObject<SickHoursPayPeriodDto>(result) ?? new SickHoursPayPeriodDto();
    }

    /// <summary>
    /// Same fallback as above, selecting one employee's record for one pay period of a year.
    /// </summary>
    public async Task<SickHoursPayPeriodDto> FindSickHoursPayPeriodByEmployeePayperiod(long companyId, long locationId, long employeeId, int year, int payPeriod)
    {
        var requestUrl = $"{_baseUrl}/api/app/sickhours-payperiod/find-by-employee-payperiod?companyId={companyId}&locationId={locationId}&employeeId={employeeId}&year={year}&payPeriod={payPeriod}";
        var result = await SendAsync(HttpMethod.Get, requestUrl);
        return JsonConvert.DeserializeObject<SickHoursPayPeriodDto>(result) ?? new SickHoursPayPeriodDto();
    }

    /// <summary>
    /// SickHoursYearBalance
    /// </summary>
    public async Task CreateSickHoursYearBalanceAsync(SickHoursYearBalanceDto requestDto, CancellationToken cancellationToken = default)
    {
        // Unlike the pay-period create, this post forwards the caller's cancellation token.
        var requestUrl = this._baseUrl + "/api/app/sick-hours-year-balance";
        var requestContent = JsonConvert.SerializeObject(requestDto);
        await SendAsync(HttpMethod.Post, requestUrl, requestContent, cancellationToken);
    }

    /// <summary>
    /// Returns every year-balance record for a company, location and year, or an empty list on a
    /// null deserialization.
    /// </summary>
    public async Task<List<SickHoursYearBalanceDto>> FindSickHoursYearBalanceByYear(long companyId, long locationId, int year, CancellationToken cancellationToken = default)
    {
        var requestUrl = $"{_baseUrl}/api/app/sickhours-yearbalance/find-by-year?companyId={companyId}&locationId={locationId}&year={year}";
        var result = await SendAsync(HttpMethod.Get, requestUrl, cancellationToken);
        return JsonConvert.DeserializeObject<List<SickHoursYearBalanceDto>>(result) ?? [];
    }

    /// <summary>
    /// Returns one employee's balance for a year, or a new SickHoursYearBalanceDto when the body
    /// deserializes to null.
    /// </summary>
    public async Task<SickHoursYearBalanceDto> FindSickHoursYearBalanceByEmployeeYear(long companyId, long locationId, long employeeId, int year)
    {
        var requestUrl = $"{_baseUrl}/api/app/sickhours-yearbalance/find-by-employee-year?companyId={companyId}&locationId={locationId}&employeeId={employeeId}&year={year}";
        var result = await SendAsync(HttpMethod.Get, requestUrl);
        return JsonConvert.DeserializeObject<SickHoursYearBalanceDto>(result) ?? new SickHoursYearBalanceDto();
    }
}
