/*
 * A synchronous HTTP GET helper that shares one static HttpClient across all calls and blocks on
 * its async methods.
 */
using System.Net.Http;

namespace Ellevik.Core.Utility;

/// <summary>
/// HTTP 帮助
/// </summary>
public static partial class HttpWebUti
{
    private static readonly HttpClient _httpClient = new();

    /// <summary>
    /// GET 请求，返回响应正文
    /// </summary>
    public static string HttpGet(string url)
    {
        using var response = _httpClient.GetAsync(url).GetAwaiter().GetResult();
        // A non-success status code throws HttpRequestException instead of returning the body.
        response.EnsureSuccessStatusCode();

        return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
    }
}
