using System.Net;
using Ellevik.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

namespace Ellevik.Services.Common;

/// <summary>
/// Represents a web helper
/// </summary>
public partial class WebHelper : IWebHelper
{
    #region Fields

    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IHostApplicationLifetime _hostApplicationLifetime;
    private readonly IStoreContext _storeContext;

    #endregion

    #region Ctor

    public WebHelper(IHttpContextAccessor httpContextAccessor,
        IHostApplicationLifetime hostApplicationLifetime,
        IStoreContext storeContext)
    {
        _httpContextAccessor = httpContextAccessor;
        _hostApplicationLifetime = hostApplicationLifetime;
        _storeContext = storeContext;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Get the store location ending with "/": from the current request, or the current store's Url outside a request
    /// </summary>
    public virtual string GetStoreLocation()
    {
        var request = _httpContextAccessor.HttpContext?.Request;
        if (request == null)
            return $"{_storeContext.GetCurrentStore()?.Url?.TrimEnd('/')}/";

        return $"{request.Scheme}://{request.Host}{request.PathBase}/";
    }

    /// <summary>
    /// Get the IP address of the current request
    /// </summary>
    public virtual string GetCurrentIpAddress()
    {
        return _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Get the URL of the current page
    /// </summary>
    public virtual string GetThisPageUrl(bool includeQueryString)
    {
        var request = _httpContextAccessor.HttpContext?.Request;
        if (request == null)
            return string.Empty;

        return $"{request.Scheme}://{request.Host}{request.PathBase}{request.Path}{(includeQueryString ? request.QueryString.Value : string.Empty)}";
    }

    /// <summary>
    /// Whether the request comes from this machine
    /// </summary>
    public virtual bool IsLocalRequest(HttpRequest req)
    {
        var connection = req.HttpContext.Connection;
        if (connection.RemoteIpAddress == null)
            return true;

        return connection.LocalIpAddress != null
            ? connection.RemoteIpAddress.Equals(connection.LocalIpAddress)
            : IPAddress.IsLoopback(connection.RemoteIpAddress);
    }

    /// <summary>
    /// Restart the application (stop it; the host starts it again)
    /// </summary>
    public virtual void RestartAppDomain()
    {
        _hostApplicationLifetime.StopApplication();
    }

    #endregion
}
