/*
 * Fetches an OAuth 2.0 access token with a form-encoded POST and keeps it in instance fields until
 * shortly before it expires, so repeated GetToken calls on one instance reuse it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.SevenShift
{
    [Obsolete("使用 IdentityModel.Client 代替")]
    public class TokenRetriever
    {
        private string cachedToken;
        private DateTime expirationTime;

        /// <summary>
        /// The cache check ignores the arguments, so while a token is live, a call with another URL
        /// or client gets the same token.
        /// </summary>
        public async Task<string> GetToken(string tokenUrl, string clientId, string clientSecret, string grantType, string scope)
        {
            // 检查缓存中是否有令牌并且是否未过期
            if (!string.IsNullOrEmpty(cachedToken) && DateTime.UtcNow < expirationTime)
            {
                return cachedToken;
            }

            // 创建一个HttpClient实例
            var client = new HttpClient();

            // The finally block disposes the client even when the POST or EnsureSuccessStatusCode
            // throws, and a failure leaves the cached token and expiry unchanged.
            try
            {
                // 构建请求的内容
                var content = new FormUrlEncodedContent(new[]
                {
                new KeyValuePair<string, string>("grant_type", grantType),
                new KeyValuePair<string, string>("client_id", clientId),
                new KeyValuePair<string, string>("client_secret", clientSecret),
                new KeyValuePair<string, string>("scope", scope)
            });

                // 发送POST请求
                var response = await client.PostAsync(tokenUrl, content);

                // 确保响应成功
                response.EnsureSuccessStatusCode();

                // 读取响应内容并解析为令牌
                var tokenResponse = System.Text.Json.JsonSerializer.Deserialize<TokenResponse>(await response.Content.ReadAsStringAsync());

                // 缓存令牌
                cachedToken = tokenResponse?.AccessToken;

                // 设置令牌的过期时间
                expirationTime = DateTime.UtcNow.AddSeconds(tokenResponse?.ExpiresIn - 60 ?? 0); // 60秒前过期

                // 返回访问令牌
                return cachedToken;
            }
            finally
            {
                // 释放HttpClient资源
                client.Dispose();
            }
        }

        // 定义一个内部类来映射OAuth 2.0令牌响应的JSON结构
        private class TokenResponse
        {
            [JsonPropertyName("token_type")]
            public string TokenType { get; set; }
            /// <summary>
            /// With expires_in 3600 the token is reused for 3540 s; if the field is missing, expiry
            /// is set to now, so the next call fetches again.
            /// </summary>
            [JsonPropertyName("expires_in")]
            public int? ExpiresIn { get; set; }
            /// <summary>
            /// A null or empty access_token is returned as it is and fails the cache check, so the
            /// next call posts again.
            /// </summary>
            [JsonPropertyName("access_token")]
            public string AccessToken { get; set; }
        }
    }
}
