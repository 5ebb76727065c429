/*
 * Wraps a remote workforce REST API (locations, departments, users, time punches, shifts, roles,
 * wages and hours reports) behind typed async methods. Each public method builds a URL from the
 * configured base address and query filters, then goes through RequestClientAsync. That method
 * fetches or reuses a client-credentials token and attaches the bearer, accept, API-version and
 * company headers. SendAsync then sends the message, throws on a non-success status and
 * deserializes the body with Newtonsoft.Json. As an ABP singleton, the one HttpClient and the
 * cached token and expiry are shared by all callers. Cursor-paged time-punch queries use
 * GetAllCursor to append later pages into the first page's data list.
 */
using DraveLia.MyProjectName.SevenShift.Dtos;
using DraveLia.MyProjectName.SevenShift.Dtos.Report;
using DraveLia.MyProjectName.Settings;
using IdentityModel.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace DraveLia.MyProjectName.SevenShift
{
    /// <summary>
    /// 7shifts开放API
    /// </summary>
    public class Service7ShiftApp : ISingletonDependency
    {
        #region private fields
        /// <summary>
        /// 依赖注入服务提供者
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// 应用程序配置
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Options bound from configuration, supplying the API base address, the application
        /// address used by the Excel export, and in WebServiceOptions the token endpoint,
        /// credentials, scope, API version and company GUID. Captured once from IOptions, so values
        /// stay as they were when the instance was built.
        /// </summary>
        private readonly Option7Shifts _settings;



        /// <summary>
        /// HttpClient
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// 登录返回的Token
        /// </summary>
        private TokenResponse _tokenResponse;

        /// <summary>
        /// Token的过期时间 
        /// </summary>
        private DateTime _tokenExpiresTime = DateTime.UtcNow;

        /// <summary>
        /// 7shifts开放API的请求地址
        /// </summary>
        string _baseUrl => _settings.ApiUrl;

        #endregion 

        #region constructor

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        public Service7ShiftApp(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            // GetService returns null when nothing is registered; the null-forgiving operator only
            // silences the compiler, so a missing registration leaves this field null rather than
            // failing here.
            _configuration = serviceProvider.GetService<IConfiguration>()!;
            // If IOptions<Option7Shifts> is not registered, GetService returns null and reading
            // Value throws during construction, before any request can be made.
            _settings = serviceProvider.GetService<IOptions<Option7Shifts>>()!.Value;
        }
        #endregion 

        #region 获取Token


        /// <summary>
        /// 请求Token
        /// </summary>
        /// <param name="address">7shifts开放API的地址</param>
        /// <param name="clientId">Client ID：生成API键时提供，在请求访问令牌时用于标识您的应用程序。</param>
        /// <param name="clientSecret">Client Secret：生成API Key时提供，在请求访问令牌时用于标识应用程序目标受众本质上是安全的（如移动应用程序）的授权类型。首选PKCE。</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<TokenResponse> RequestTokenAsync(string address, string clientId, string clientSecret, string scope, CancellationToken cancellationToken = default)
        {
            // A new token is requested only when none is held or the stored expiry has passed. The
            // arguments are not part of the cache: while a token is still valid, a call with
            // another address, client or scope gets the cached token back.
            if (_tokenResponse is null || _tokenExpiresTime < DateTime.UtcNow)
            {
                // IdentityModel posts a client_credentials grant to the given address; an error
                // from the token endpoint is reported inside the returned TokenResponse rather
                // than thrown, and that response is stored in the cache like any other.
                _tokenResponse = await _httpClient.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest
                {
                    Address = address,
                    ClientId = clientId,
                    ClientSecret = clientSecret,
                    Scope = scope,
                },
                cancellationToken);

                // The expiry is set 60 seconds before the lifetime the server gave, so a token is
                // not sent just as it lapses. With ExpiresIn 3600 the token is reused for 3540
                // seconds; with ExpiresIn of 60 or less the expiry is already now or past, so the
                // next call requests again.
                _tokenExpiresTime = DateTime.UtcNow.AddSeconds(_tokenResponse.ExpiresIn - 60);
            }

            return _tokenResponse;
        }

        /// <summary>
        /// 请求Token
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<TokenResponse> RequestTokenAsync(CancellationToken cancellationToken = default)
        {
            // Endpoint, client id, secret and scope all come from WebServiceOptions, so every API
            // call made by this class uses the same credentials and shares one cached token.
            string address = _settings.WebServiceOptions.Url;
            string clientId = _settings.WebServiceOptions.AppId;
            string clientSecret = _settings.WebServiceOptions.AppKey;
            string scope = _settings.WebServiceOptions.Scope;

            // Delegates to the overload above, which applies the expiry check and cache.
            return await RequestTokenAsync(address, clientId, clientSecret, scope, cancellationToken);
        }

        #endregion 请求Token
        #region 请求 

        /// <summary>
        /// 请求配置
        /// </summary>
        /// <param name="method"></param>
        /// <param name="requestUrl"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        private async Task<HttpRequestMessage> RequestClientAsync(HttpMethod method, string requestUrl, CancellationToken cancellationToken = default)
        {
            // Every request passes through the token cache first, so usually no extra round trip
            // is made; the first call after expiry makes one token request before the API request.
            var tokenResponse = await RequestTokenAsync(cancellationToken);

            // A token response with no access token (a failed grant) stops the request here, using
            // the response's Error text as the exception message.
            if (tokenResponse.AccessToken is null)
                throw new BusinessException(tokenResponse.Error);

            // The bearer token and JSON accept header are set on this request message, not on the
            // shared HttpClient's default headers, so requests running at the same time do not
            // alter each other's headers.
            var requestMessage = new HttpRequestMessage(method, requestUrl)
            {
                Headers =
                {
                    { "Authorization", "Bearer " + tokenResponse.AccessToken},
                    { "Accept", "application/json"}
                }
            };

            // ApiVersion
            var apiVersion = _settings.WebServiceOptions.ApiVersion;
            // The API version and company GUID from settings go out as custom headers on every
            // call, including the Excel export.
            requestMessage.Headers.Add("x-api-version", apiVersion);

            // CompanyGuid
            var companyGuid = _settings.WebServiceOptions.CompanyGuid;
            requestMessage.Headers.Add("x-company-guid", companyGuid);

            // The message is returned unsent; the caller adds a body when needed and sends it
            // through _httpClient.
            return requestMessage;
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="method"></param>
        /// <param name="requestUrl"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        private async Task<string> SendAsync(HttpMethod method, string requestUrl, CancellationToken cancellationToken = default)
        {
            // Body-less path used for GET and DELETE: build the authorised message, send it, and
            // return the body text.
            var requestMessage = await RequestClientAsync(method, requestUrl, cancellationToken);

            HttpResponseMessage response = await _httpClient.SendAsync(requestMessage, cancellationToken);

            // Any non-2xx status throws HttpRequestException here, so an error body is never
            // handed back as a result.
            response.EnsureSuccessStatusCode();

            // Returns the body text as is; the generic overload deserializes it.
            return await response.Content.ReadAsStringAsync(cancellationToken);
        }

        /// <summary>
        /// 请求7shifts开放API
        /// </summary>
        /// <param name="method"></param>
        /// <param name="requestUrl"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private async Task<T> SendAsync<T>(HttpMethod method, string requestUrl, CancellationToken cancellationToken = default)
        {
            // Wraps both the HTTP call and the deserialization, so HTTP, token and JSON failures
            // are all logged before reaching the caller.
            try
            {
                // A body of JSON null deserializes to null for reference types; the public methods
                // turn that into a BusinessException with a ?? throw.
                return JsonConvert.DeserializeObject<T>(await SendAsync(method, requestUrl, cancellationToken));
            }
            catch (Exception ex)
            {
                // Logs the stack trace when one exists and the message otherwise; the log line is
                // written through the static Serilog logger, not an injected one.
                Log.Error(ex.StackTrace ?? ex.Message);
                // The bare throw rethrows the same exception with its original stack, so callers
                // see the HttpRequestException, BusinessException or serializer exception
                // unchanged.
                throw;
            }
        }

        /// <summary>
        /// 请求7shifts开放API
        /// </summary>
        /// <param name="method"></param>
        /// <param name="requestUrl"></param>
        /// <param name="requestContent"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<string> SendAsync(HttpMethod method, string requestUrl, string requestContent, CancellationToken cancellationToken = default)
        {
            // Same flow as the body-less SendAsync with a JSON body added before sending; used by
            // the POST and PUT methods.
            var requestMessage = await RequestClientAsync(method, requestUrl, cancellationToken);

            // The body is sent as UTF-8 with Content-Type application/json, so requestContent must
            // already be serialized JSON.
            requestMessage.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");

            HttpResponseMessage response = await _httpClient.SendAsync(requestMessage, cancellationToken);

            // A non-success status throws before the body is read.
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync(cancellationToken);
        }


        /// <summary>
        /// 请求7shifts开放API Async<T>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="method"></param>
        /// <param name="requestUrl"></param>
        /// <param name="requestContent"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<T> SendAsync<T>(HttpMethod method, string requestUrl, string requestContent, CancellationToken cancellationToken = default)
        {
            // Unlike the body-less generic overload, this one has no logging wrapper, so failures
            // pass straight to the caller.
            return JsonConvert.DeserializeObject<T>(await SendAsync(method, requestUrl, requestContent, cancellationToken));
        }
        #endregion 请求

        #region 获取门店信息
        /// <summary>
        /// 获取门店信息
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespLocationListDto> GetLocationsAsync(long companyId, CancellationToken cancellationToken = default)
        {
            // The company's locations in one request, with no paging parameters.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/locations";

            // A null deserialization result becomes a warning-level BusinessException; HTTP and
            // JSON failures propagate from SendAsync instead.
            return await SendAsync<RespLocationListDto>(HttpMethod.Get, requestUrl, cancellationToken) ?? throw new BusinessException(message: "没有找到位置信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        #endregion 获取门店信息

        #region 获取部门信息

        /// <summary>
        /// 获取部门信息
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="locationId">门店Id</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespDepartmentListDto> GetDepartmentsAsync(long companyId, long locationId, CancellationToken cancellationToken = default)
        {
            // Narrows departments to one location through the location_id query parameter.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/departments?location_id={locationId}";

            return await SendAsync<RespDepartmentListDto>(HttpMethod.Get, requestUrl, cancellationToken) ?? throw new BusinessException(message: "没有找到部门信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }


        /// <summary>
        /// 获取部门信息
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespDepartmentListDto> GetDepartmentsAsync(long companyId, CancellationToken cancellationToken = default)
        {
            // The same endpoint with no filter, returning departments across the whole company.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/departments";

            return await SendAsync<RespDepartmentListDto>(HttpMethod.Get, requestUrl, cancellationToken) ?? throw new BusinessException(message: "没有找到部门信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }
        #endregion 获取部门信息

        #region 获取员工信息

        /// <summary>
        /// 获取员工信息
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespUserListDto> GetUsersAsync(long companyId, CancellationToken cancellationToken = default)
        {
            // limit=500 asks for up to 500 users in one response; no cursor is followed, so only
            // that first page is returned.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/users?limit=500";

            return await SendAsync<RespUserListDto>(HttpMethod.Get, requestUrl, cancellationToken) ?? throw new BusinessException(message: "没有找到用户信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        /// <summary>
        /// 获取员工信息 
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="locationId">门店Id</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespUserListDto> GetUsersAsync(long companyId, long locationId, CancellationToken cancellationToken = default)
        {
            // Adds location_id to the same single-page, 500-row request.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/users?location_id={locationId}&limit=500";

            return await SendAsync<RespUserListDto>(HttpMethod.Get, requestUrl, cancellationToken) ?? throw new BusinessException(message: "没有找到用户信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        /// <summary>
        /// 获取员工信息 
        /// </summary> 
        /// <param name="locationId">门店Id</param> 
        /// <param name="departmentId">部门Id</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespUserListDto> GetUsersAsync(long companyId, long locationId, long departmentId, CancellationToken cancellationToken = default)
        {
            // Filters users by department_id, with the same single-page limit of 500 rows.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/users?department_id={departmentId}&limit=500";

            return await SendAsync<RespUserListDto>(HttpMethod.Get, requestUrl, cancellationToken) ?? throw new BusinessException(message: "没有找到用户信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        /// <summary>
        /// 获取员工关联信息
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="userId">员工Id</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespUserListAssignmentDto> GetUserListAssignments(long companyId, long userId, CancellationToken cancellationToken = default)
        {
            // Assignments of one user, addressed by the user id in the path.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/users/{userId}/assignments";

            return await SendAsync<RespUserListAssignmentDto>(HttpMethod.Get, requestUrl, cancellationToken) ?? throw new BusinessException(message: "没有找到用户关联信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }
        #endregion 获取员工信息

        #region 获取全部的响应数据 

        /// <summary>
        /// 处理游标
        /// </summary>
        /// <param name="current"></param>
        /// <param name="firstCursorUrl"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        private async Task GetAllCursor<T>(RespBaseDto<T> current, string firstCursorUrl, CancellationToken cancellationToken = default) where T : class
        {
            // Starts from the next cursor of the page already fetched; if that is null or empty
            // the loop never runs and current is left unchanged.
            string cursor = current.Meta.Cursor.Next;

            while (!string.IsNullOrEmpty(cursor))
            {
                // Cancellation is checked before each page, so a cancelled token stops the loop
                // between requests as well as during one.
                cancellationToken.ThrowIfCancellationRequested();

                // firstCursorUrl must already contain a query string, since the cursor is appended
                // with & rather than ?. Example: a first URL ending in limit=100 with a next
                // cursor of abc gives ...limit=100&cursor=abc; every page reuses the original
                // filters, with only the cursor changing.
                string nextCursorUrl = firstCursorUrl + "&cursor=" + cursor;

                // Each page goes through the logging SendAsync; an HTTP failure partway through
                // leaves current holding the pages merged so far and then throws.
                var result = await SendAsync<RespBaseDto<T>>(HttpMethod.Get, nextCursorUrl, cancellationToken);

                // A page that deserializes to null ends the whole fetch with a BusinessException
                // instead of returning partial data.
                if (result is null)
                    throw new BusinessException(message: "7Shifts访问异常，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);

                // The loop ends on the first page whose Meta.Cursor.Next is null or empty.
                cursor = result.Meta.Cursor.Next;

                // Rows are appended in the order received into the caller's own list, so current
                // ends up with all rows while its Meta still describes the first page.
                current.Data.AddRange(result.Data);
            }
        }
        #endregion 获取全部的响应数据

        #region 获取用户的考勤信息
        /// <summary>
        /// 获取用户的考勤信息
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="locationId">门店Id</param>
        /// <param name="gte">打卡时间gte</param>
        /// <param name="lte">打卡时间lte</param>
        /// <param name="localize_search_time"></param>
        /// <param name="limit"></param>
        /// <param name="sort_by"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespListTimePunchesDto> GetListTimePunchesAsync(long companyId, long locationId, string gte, string lte, bool localize_search_time = true, long limit = 100, string sort_by = "clocked_in.desc", CancellationToken cancellationToken = default)
        {
            // A fresh result DTO; only the merged Data list is copied into it below.
            RespListTimePunchesDto results = new();

            // gte, lte and sort_by go into the URL exactly as given, and string interpolation
            // writes the bool as True or False, so callers must pass time bounds already formatted
            // for the API.
            var url = $"{_baseUrl}/v2/company/{companyId}/time_punches?location_id={locationId}&clocked_in[gte]={gte}&clocked_in[lte]={lte}&limit={limit}&localize_search_time={localize_search_time}&sort_by={sort_by}";

            // The first page must deserialize, otherwise a warning-level BusinessException is
            // thrown and no cursor is followed.
            var firstPage = await SendAsync<RespBaseDto<RespTimePunchDto>>(HttpMethod.Get, url, cancellationToken) ?? throw new BusinessException(message: "没有找到用户考勤信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);

            // Follows every cursor from the first page, appending each page's rows into
            // firstPage.Data.
            await GetAllCursor(firstPage, url, cancellationToken);

            // Only rows are carried over; the first page's Meta, including its cursor, is not
            // copied into the result.
            results.Data.AddRange(firstPage.Data);

            return results;
        }

        /// <summary>
        /// 获取用户的考勤信息
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="locationId">门店Id</param>
        /// <param name="userId">员工Id</param>
        /// <param name="gte">打卡时间gte</param>
        /// <param name="lte">打卡时间lte</param>
        /// <param name="localize_search_time"></param>
        /// <param name="limit"></param>
        /// <param name="sort_by"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespListTimePunchesDto> GetListTimePunchesForUserAsync(long companyId, long locationId, long userId, string gte, string lte, bool localize_search_time = true, long limit = 100, string sort_by = "clocked_in.asc", CancellationToken cancellationToken = default)
        {
            // Same flow as the location-wide query, with user_id added and ascending clock-in
            // order as the default sort.
            RespListTimePunchesDto rst = new();

            var url = $"{_baseUrl}/v2/company/{companyId}/time_punches?location_id={locationId}&user_id={userId}&clocked_in[gte]={gte}&clocked_in[lte]={lte}&limit={limit}&localize_search_time={localize_search_time}&sort_by={sort_by}";

            var firstPage = await SendAsync<RespBaseDto<RespTimePunchDto>>(HttpMethod.Get, url, cancellationToken) ?? throw new BusinessException(message: "没有找到用户考勤信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);

            // All of the user's pages are merged into the first page before copying.
            await GetAllCursor(firstPage, url, cancellationToken);

            rst.Data.AddRange(firstPage.Data);

            return rst;
        }

        /// <summary>
        /// 获取用户的考勤信息
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="locationId">门店Id</param>
        /// <param name="departmentId">部门Id</param>
        /// <param name="roleId">角色Id</param>
        /// <param name="userId">员工Id</param>
        /// <param name="date">时间</param>
        /// <param name="localize_search_time"></param>
        /// <param name="limit"></param>
        /// <param name="sort_by"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespListTimePunchesDto> GetListTimePunchesAsync(long companyId, long locationId, long departmentId, long roleId, long userId, DateTime date, bool localize_search_time = true, long limit = 200, string sort_by = "clocked_in.desc")
        {
            // Only the date part of date is used; the format drops its time. Example: a date at
            // 15:20 gives a start of that day at 00:00:00 and an end at 23:59:59, both without a
            // zone suffix.
            var starDate = $"{date:yyyy-MM-ddT00:00:00}";
            var endDate = $"{date:yyyy-MM-ddT23:59:59}";

            // When localize_search_time is false, both bounds are replaced by UTC values computed
            // from the local day.
            if (!localize_search_time)
            {
                // When local search time is off, the window is the local calendar day of date
                // converted to UTC. It is written without a Z.
                var day = date.Date;
                // ToUniversalTime treats an Unspecified Kind as local and leaves a Utc Kind
                // unchanged, and date.Date keeps the Kind of date. Example on a UTC+8 machine:
                // local midnight becomes 16:00:00 on the previous day, and 23:59:59 becomes
                // 15:59:59 on the same day.
                var utcStartTime = day.ToUniversalTime();
                var utcEndTime = day.AddHours(23).AddMinutes(59).AddSeconds(59).ToUniversalTime();

                starDate = $"{utcStartTime:yyyy-MM-ddTHH:mm:ss}";
                endDate = $"{utcEndTime:yyyy-MM-ddTHH:mm:ss}";
            }

            // Unlike the other punch queries, this one sends department_id and role_id as well,
            // and all of the ids are sent even when they are zero.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/time_punches?location_id={locationId}&clocked_in[gte]={starDate}&clocked_in[lte]={endDate}&user_id={userId}&department_id={departmentId}&role_id={roleId}&limit={limit}&localize_search_time={localize_search_time}&sort_by={sort_by}";

            // A single request: no cursor is followed, so at most limit rows (200 by default) are
            // returned.
            return await SendAsync<RespListTimePunchesDto>(HttpMethod.Get, requestUrl, cancellationToken: default) ?? throw new BusinessException(message: "没有找到用户考勤信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        /// <summary>
        /// 获取用户的考勤信息
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="locationId"></param>
        /// <param name="departmentId"></param>
        /// <param name="roleId"></param>
        /// <param name="userId"></param>
        /// <param name="clockedInGte"></param>
        /// <param name="clockedInLte"></param>
        /// <param name="localize_search_time"></param>
        /// <param name="limit"></param>
        /// <param name="sort_by"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespListTimePunchesDto> GetListTimePunchesAsync(long companyId, long locationId = 0, long departmentId = 0, long roleId = 0, long userId = 0, DateTime? clockedInGte = null, DateTime? clockedInLte = null, bool localize_search_time = true, long limit = 200, string sort_by = "clocked_in.desc")
        {
            // Optional filters are collected in a list and joined with &, so only the values given
            // reach the query; sort_by and limit are always present and come first.
            var filter = new List<string>
            {
                "sort_by="+sort_by,
                $"limit={limit}",
            };

            // An id of zero or less means no filter, which is why every id defaults to 0.
            if (locationId > 0)
                filter.Add($"location_id={locationId}");

            if (departmentId > 0)
                filter.Add($"department_id={departmentId}");

            if (roleId > 0)
                filter.Add($"role_id={roleId}");

            if (userId > 0)
                filter.Add($"user_id={userId}");

            // Bounds are converted to UTC and written to the second with a Z suffix. Example on a
            // UTC+2 machine: a local 09:00:00 bound is sent as 07:00:00Z on the same day.
            if (clockedInGte.HasValue)
                filter.Add("clocked_in[gte]=" + clockedInGte.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));

            if (clockedInLte.HasValue)
                filter.Add("clocked_in[lte]=" + clockedInLte.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));

            // Because sort_by and limit are always in the list, the URL always has a query string,
            // which GetAllCursor needs when it appends &cursor=.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/time_punches?{string.Join("&", filter)}";

            var result = await SendAsync<RespListTimePunchesDto>(HttpMethod.Get, requestUrl, cancellationToken: default) ?? throw new BusinessException(message: "没有找到用户考勤信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
            // From a clock-in date on, every later page is followed, so the period comes back whole;
            // with no start date only the newest page of up to limit rows is returned.
            if (clockedInGte.HasValue)
                await GetAllCursor(result, requestUrl);
            return result;
        }

        /// <summary>
        /// 获取用户的考勤信息
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="locationId">门店Id</param>
        /// <param name="departmentId">部门Id</param>
        /// <param name="userId">员工Id</param>
        /// <param name="date">时间</param>
        /// <param name="localize_search_time"></param>
        /// <param name="limit"></param>
        /// <param name="sort_by"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespListTimePunchesDto> GetListTimePunchesAsync(long companyId, long locationId, long departmentId, long userId, DateTime date, bool localize_search_time = true, long limit = 200, string sort_by = "clocked_in.desc")
        {
            // The window runs from midnight of date to midnight of the next day, both ends
            // inclusive; AddDays(1) carries correctly across month and year ends.
            var startDate = $"{date:yyyy-MM-ddT00:00:00}";
            var endDate = $"{date.AddDays(1):yyyy-MM-ddT00:00:00}";

            // Sent as one request with no cursor; at most limit rows come back.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/time_punches?location_id={locationId}&clocked_in[gte]={startDate}&clocked_in[lte]={endDate}&user_id={userId}&department_id={departmentId}&limit={limit}&localize_search_time={localize_search_time}&sort_by={sort_by}";

            return await SendAsync<RespListTimePunchesDto>(HttpMethod.Get, requestUrl, cancellationToken: default);
        }
        #endregion 获取用户的考勤信息

        #region 获取用户的排班信息（周）

        /// <summary>
        /// 获取用户的排班信息（周）
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="locationId">门店Id</param>
        /// <param name="inWeekDate"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<RespScheduledShiftListDto> GetScheduledShiftsAsync(long companyId, long locationId, DateTime inWeekDate, CancellationToken cancellationToken = default)
        {
            // Only the calendar date of inWeekDate is sent as the week parameter; its time of day
            // is dropped.
            var date = $"{inWeekDate:yyyy-MM-dd}";

            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/schedule_shifts?location_id={locationId}&week={date}";

            return await SendAsync<RespScheduledShiftListDto>(HttpMethod.Get, requestUrl, cancellationToken) ?? throw new BusinessException(message: "没有找到用户排班信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }
        #endregion 获取用户的排班信息（周）

        #region 获取用户的排班信息(当天)、

        /// <summary>
        /// 获取用户的排班信息(当天)、
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="locationId">门店Id</param>
        /// <param name="userId">员工Id</param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespScheduledShiftListDto> GetNowShiftsScheduledAsync(long companyId, long locationId, long userId)
        {
            // Scheduled shifts of one user, with the user id in the path and the location as a
            // filter; no date is sent.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/shifts_scheduled/{userId}?location_id={locationId}";

            return await SendAsync<RespScheduledShiftListDto>(HttpMethod.Get, requestUrl, cancellationToken: default) ?? throw new BusinessException(message: "没有找到用户排班信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }
        #endregion 获取用户的排班信息(当天)

        #region 员工打卡

        /// <summary>
        /// 员工上班打卡
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="locationId">门店Id</param>
        /// <param name="departmentId">部门Id</param>
        /// <param name="roleId">角色Id</param>
        /// <param name="userId">员工Id</param>
        /// <param name="clockedIn">打上班卡时间</param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<string> ClockedInAsync(long companyId, long locationId, long departmentId, long roleId, long userId, DateTime clockedIn)
        {
            // A POST to the punch collection creates a new punch.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/time_punches";

            // The anonymous object's property names become the JSON keys as written, so the
            // snake_case names are the wire names. clocked_in is UTC with milliseconds and a Z
            // suffix; for example, 08:30:05.123 UTC ends in T08:30:05.123Z.
            var json = JsonConvert.SerializeObject(new
            {
                location_id = locationId,
                department_id = departmentId,
                role_id = roleId,
                user_id = userId,
                clocked_in = clockedIn.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
            });

            // Returns the raw response body text, without deserializing it.
            return await SendAsync(HttpMethod.Post, requestUrl, json, cancellationToken: default) ?? throw new BusinessException(message: "没有找到用户排班信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        /// <summary>
        /// 员工下班打卡 
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="puncheId">考勤Id</param>
        /// <param name="clockedOut">打下班卡时间</param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<string> ClockedOutAsync(long companyId, long puncheId, DateTime clockedOut)
        {
            // A PUT to one punch by id whose body carries only clocked_out, in the same UTC
            // millisecond format as clocking in.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/time_punches/{puncheId}";

            var json = JsonConvert.SerializeObject(new
            {
                clocked_out = clockedOut.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
            });


            return await SendAsync(HttpMethod.Put, requestUrl, json, cancellationToken: default) ?? throw new BusinessException(message: "没有找到用户排班信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        /// <summary>
        /// 员工下班打卡 
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="timePunchId"></param>
        /// <param name="jsonContent"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<string> ClockedOutAsync(long companyId, long timePunchId, string jsonContent)
        {
            // Same endpoint and verb, but the caller supplies the whole JSON body, so any punch
            // fields can be changed in one call.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/time_punches/{timePunchId}";

            return await SendAsync(HttpMethod.Put, requestUrl, jsonContent, cancellationToken: default) ?? throw new BusinessException(message: "没有找到用户排班信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }
       
        /// <summary>
        /// 员工上下班接口 
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="jsonContent"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<string> CreateTimePunch(long companyId, string jsonContent)
        {
            // Creates a punch from caller-built JSON; nothing here checks that content.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/time_punches";

            return await SendAsync(HttpMethod.Post, requestUrl, jsonContent, cancellationToken: default) ?? throw new BusinessException(message: "没有找到用户排班信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        /// <summary>
        /// 员工上下班接口 
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="timePunchId">考勤Id</param>
        /// <param name="jsonContent"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<string> UpdateTimePunch(long companyId, long timePunchId, string jsonContent)
        {
            // Updates a punch from caller-built JSON, using the same endpoint and verb as the
            // string overload of ClockedOutAsync.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/time_punches/{timePunchId}";

            return await SendAsync(HttpMethod.Put, requestUrl, jsonContent, cancellationToken: default) ?? throw new BusinessException(message: "没有找到用户排班信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        /// <summary>
        /// 员工休息开始/结束 
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="timePunchId">考勤Id</param>
        /// <param name="breaksIn">开始/结束的时间</param>
        /// <param name="paid">是否带薪 ：1:带薪，0:无薪</param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespCreateTimePunchesDto> CreateTimePunchBreaksInAsync(long companyId, long timePunchId, DateTime breaksIn, bool paid = true, IEnumerable<RespTimePunchDto.RespTimePunchBreakDto> breaks = null)
        {
            // A PUT to the punch whose body rewrites its breaks array.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/time_punches/{timePunchId}";

            // The break start is sent as UTC with milliseconds and a Z suffix, the same format as
            // clocking in and out.
            var dateTimeString = breaksIn.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

            // The update replaces the punch's breaks, so its breaks go back with one entry added,
            // with paid and "in": the break begun is left open (no "out") for the next scan to end.
            // @in is needed because in is a C# keyword, and the JSON key is written as "in".
            var json = JsonConvert.SerializeObject(new
            {
                breaks = (breaks ?? []).Cast<object>().Append(new
                {
                    paid = paid,
                    @in = dateTimeString
                })
            });

            // The updated punch returned by the PUT is deserialized into RespCreateTimePunchesDto.
            return await SendAsync<RespCreateTimePunchesDto>(HttpMethod.Put, requestUrl, json, cancellationToken: default) ?? throw new BusinessException(message: "没有找到用户排班信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        /// <summary>
        /// 员工休息开始/结束 
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="timePunchId">考勤Id</param>
        /// <param name="jsonContent"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespCreateTimePunchesDto> CreateTimePunchBreaksOutAsync(long companyId, long timePunchId, string jsonContent)
        {
            // Uses the same PUT endpoint as CreateTimePunchBreaksInAsync, but the caller's JSON
            // supplies the whole breaks payload.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/time_punches/{timePunchId}";

            return await SendAsync<RespCreateTimePunchesDto>(HttpMethod.Put, requestUrl, jsonContent, cancellationToken: default) ?? throw new BusinessException(message: "没有找到用户考勤信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        /// <summary>
        /// 员工上下班接口Delete 
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="timePunchId">考勤Id</param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task DeleteTimePunch(long companyId, long timePunchId)
        {
            // A DELETE of one punch by id.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/time_punches/{timePunchId}";

            // The response is checked only for a success status; the deserialized value is
            // discarded.
            await SendAsync<string>(HttpMethod.Delete, requestUrl, cancellationToken: default);
        }
        #endregion 员工打卡

        #region 时间数据报告
        /// <summary>
        /// 时间数据报告
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="locationId"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespHoursAndWagesReportDto> GetHoursAndWagesReport(long companyId, long locationId, DateTime from, DateTime to)
        {
            // This report endpoint sits outside the company path, so company and location are sent
            // as query parameters and punches=true is always included. from and to are sent as
            // dates only, in yyyy-MM-dd.
            var requestUrl = $"{_baseUrl}/v2/reports/hours_and_wages?punches=true&company_id={companyId}&location_id={locationId}&from={from:yyyy-MM-dd}&to={to:yyyy-MM-dd}";


            return await SendAsync<RespHoursAndWagesReportDto>(HttpMethod.Get, requestUrl, cancellationToken: default) ?? throw new BusinessException(message: "没有找到HoursAndWagesReport信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        /// <summary>
        /// 导出时间数据报告
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="locationId"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="layout"></param>
        /// <param name="show_pay"></param>
        /// <param name="include_tips"></param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task ExportHoursAndWagesReport(long companyId, long locationId, DateTime from, DateTime to, string layout = "detailed", string show_pay = "true", string include_tips = "true")
        {
            // The export URL is built from AppUrl rather than ApiUrl, under /api/v2; the string
            // flags such as show_pay are passed through as given, and export_type=excel asks for a
            // spreadsheet.
            var requestUrl = $"{_settings.AppUrl}/api/v2/company/{companyId}/worked_hours_and_wages_report?from={from:yyyy-MM-dd}&to={to:yyyy-MM-dd}&location_id={locationId}&layout={layout}&export_type=excel&show_pay={show_pay}&include_tips={include_tips}";

            // The same token and headers as the API calls are attached.
            var requestMessage = await RequestClientAsync(HttpMethod.Get, requestUrl, cancellationToken: default);

            // Sent without a cancellation token; the body is streamed to disk afterwards.
            HttpResponseMessage response = await _httpClient.SendAsync(requestMessage);

            // A non-success status throws before any file is created.
            response.EnsureSuccessStatusCode();

            // 获取文件内容并保存到临时目录
            string tempFilePath = Path.GetTempFileName();
            // GetTempFileName creates an empty .tmp file. Changing the extension gives a new path,
            // so that empty .tmp file is deleted first.
            File.Delete(tempFilePath);
            // ChangeExtension swaps .tmp for .xlsx in the same folder, so a file named tmpA1.tmp
            // becomes tmpA1.xlsx and the shell picks the spreadsheet program to open it.
            tempFilePath = Path.ChangeExtension(tempFilePath, ".xlsx");

            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                // FileMode.Create overwrites any existing file with that name, and FileShare.None
                // keeps other processes out while it is being written.
                using (var fileStream = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // Both streams are closed at the end of the using blocks, before the process
                    // starts, so the viewer opens a complete, unlocked file.
                    await stream.CopyToAsync(fileStream);
                }
            }

            // 使用默认程序打开文件
            var currentStartup = new ProcessStartInfo
            {
                FileName = tempFilePath,
                UseShellExecute = true
            };

            // UseShellExecute set to true makes the OS open the file with its associated program,
            // which .NET Core does not do by default. The started process is not awaited, so the
            // method returns once it has launched.
            Process.Start(currentStartup);
        }
        #endregion 时间数据报告


        #region 获取商品班次信息列表

        /// <summary>
        /// 获取商品班次信息列表
        /// </summary>
        /// <param name="companyId">公司Id：1233</param>
        /// <param name="locationId">位置Id：5538</param>
        /// <param name="departmentId">部门Id：2612</param>
        /// <param name="roleId">角色Id：40561</param>
        /// <param name="userId">用户Id：291719</param>
        /// <param name="startLte">开始时间小于等于的ISO8601格式</param>
        /// <param name="startGte">开始时间大于等于的ISO8601格式</param>
        /// <param name="endLte">结束时间小于等于的ISO8601格式</param>
        /// <param name="endGte">结束时间大于等于的ISO8601格式</param>
        /// <param name="shiftIds">逗号分隔的Id列表（不能与其他搜索筛选器结合使用）</param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespDto<SevenShift.Dtos.Shift>> GetShiftsList(long companyId, long locationId = 0, long departmentId = 0, long roleId = 0, long userId = 0, DateTime? startLte = null, DateTime? startGte = null, DateTime? endLte = null, DateTime? endGte = null, int[] shiftIds = null)
        {
            // The shift list is built from optional filters the same way as the punch query;
            // limit=500 is always sent, and it is one request with no cursor.
            var filter = new List<string>
            {
                "limit=500",
            };

            // Ids of zero are left out, so the defaults mean no filter.
            if (locationId > 0)
                filter.Add("location_id=" + locationId);

            if (departmentId > 0)
                filter.Add("department_id=" + departmentId);

            if (roleId > 0)
                filter.Add("role_id=" + roleId);

            if (userId > 0)
                filter.Add("user_id=" + userId);

            // shiftIds is joined with commas, so {3, 7} gives shift_ids=3,7; an empty array still
            // adds shift_ids= with no value.
            if (shiftIds is not null)
                filter.Add("shift_ids=" + string.Join(",", shiftIds));

            // Each date bound is converted to UTC and written to the second with a Z suffix; start
            // and end can each be bounded from either side independently.
            if (startLte.HasValue)
                filter.Add("start[lte]=" + startLte.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));

            if (startGte.HasValue)
                filter.Add("start[gte]=" + startGte.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));

            if (endLte.HasValue)
                filter.Add("end[lte]=" + endLte.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));

            if (endGte.HasValue)
                filter.Add("end[gte]=" + endGte.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));

            // The filters follow a ? that is always valid, because limit is always in the list.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/shifts?{string.Join("&", filter)}";

            return await SendAsync<RespDto<SevenShift.Dtos.Shift>>(HttpMethod.Get, requestUrl, cancellationToken: default) ?? throw new BusinessException(message: "没有找到shifts信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }


        #endregion 获取商品班次信息列表

        #region 查询角色信息
        /// <summary>
        /// 查询角色信息
        /// </summary>
        /// <param name="companyId">公司Id：1233</param>
        /// <param name="locationId">位置Id：5538</param>
        /// <param name="department_id">部门Id：2612</param>
        /// <returns></returns>
        /// <exception cref="BusinessException"></exception>
        public async Task<RespDto<RespRoleDto>> GetRolesList(long companyId, long locationId = 0, long department_id = 0)
        {
            // Up to 500 roles in one request; the location and department filters are added only
            // when positive.
            var filter = new List<string>
            {
                "limit=500",
            };

            if (locationId > 0)
                filter.Add("location_id=" + locationId);

            if (department_id > 0)
                filter.Add("department_id=" + department_id);

            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/roles?{string.Join("&", filter)}";

            return await SendAsync<RespDto<RespRoleDto>>(HttpMethod.Get, requestUrl, cancellationToken: default) ?? throw new BusinessException(message: "没有找到roles信息，请稍后重试。", code: null, details: null, innerException: null, logLevel: LogLevel.Warning);
        }

        #endregion 查询角色信

        #region 更新打卡
        /// <summary>
        /// 更新打卡
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task UpdateTimePunches(RespTimePunchDto model)
        {
            // The punch's own CompanyId and Id choose the URL, so model must carry both.
            var url = $"{_baseUrl}/v2/company/{model.CompanyId}/time_punches/{model.Id}";

            // The whole DTO is serialized as the body, so every serialized property of the model
            // is sent, not only the ones that changed.
            var jsonContent = JsonConvert.SerializeObject(model);
            try
            {
                // The response body is discarded; a non-success status throws inside SendAsync.
                await SendAsync(HttpMethod.Put, url, jsonContent, cancellationToken: default);
            }
            catch (Exception ex)
            {
                // Failures are written to the console and thrown on, so the caller sees that the
                // update failed.
                Console.WriteLine(ex);
                throw;
            }
        }
        #endregion 更新打卡

        #region 获取用户时薪
        /// <summary>
        /// 获取用户时薪
        /// </summary>
        /// <param name="companyId">公司Id</param>
        /// <param name="userId">员工Id</param>
        /// <returns></returns>
        public async Task<UserWagesDtos> GetUserWages(long companyId,long userId)
        {
            // Wage records of one user, fetched in a single GET.
            var requestUrl = $"{_baseUrl}/v2/company/{companyId}/users/{userId}/wages";

            return await SendAsync<UserWagesDtos>(HttpMethod.Get, requestUrl, cancellationToken: default);
        }
        #endregion 获取用户时薪
    }
}
