using Microsoft.AspNetCore.Http;

namespace Ellevik.Core;

/// <summary>
/// Web 帮助
/// </summary>
public partial interface IWebHelper
{
    /// <summary>
    /// 门店地址（以 / 结尾）
    /// </summary>
    string GetStoreLocation();

    /// <summary>
    /// 当前请求的 IP 地址
    /// </summary>
    string GetCurrentIpAddress();

    /// <summary>
    /// 当前页面地址
    /// </summary>
    string GetThisPageUrl(bool includeQueryString);

    /// <summary>
    /// 是否本机请求
    /// </summary>
    bool IsLocalRequest(HttpRequest req);

    /// <summary>
    /// 重启应用
    /// </summary>
    void RestartAppDomain();
}
