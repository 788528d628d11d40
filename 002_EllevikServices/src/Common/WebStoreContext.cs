using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Stores;
using Ellevik.Services.Stores;
using Microsoft.AspNetCore.Http;

namespace Ellevik.Services.Common;

/// <summary>
/// Represents the store context of the current request
/// </summary>
public partial class WebStoreContext : IStoreContext
{
    #region Fields

    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IStoreService _storeService;

    private Store _cachedStore;
    private int? _cachedActiveStoreScopeConfiguration;

    #endregion

    #region Ctor

    public WebStoreContext(IHttpContextAccessor httpContextAccessor,
        IStoreService storeService)
    {
        _httpContextAccessor = httpContextAccessor;
        _storeService = storeService;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Whether the store serves the host: one of its comma-separated Hosts, or the host of its Url
    /// </summary>
    protected virtual bool ServesHost(Store store, string host)
    {
        if ((store.Hosts ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Any(h => h.Equals(host, StringComparison.InvariantCultureIgnoreCase)))
            return true;

        return Uri.TryCreate(store.Url, UriKind.Absolute, out var url) && url.Host.Equals(host, StringComparison.InvariantCultureIgnoreCase);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Get the current store: the one serving the request host, else the first store
    /// </summary>
    public virtual async Task<Store> GetCurrentStoreAsync()
    {
        if (_cachedStore != null)
            return _cachedStore;

        var stores = await _storeService.GetAllStoresAsync();
        var host = _httpContextAccessor.HttpContext?.Request.Host.Host;

        _cachedStore = (string.IsNullOrEmpty(host) ? null : stores.FirstOrDefault(s => ServesHost(s, host)))
            ?? stores.FirstOrDefault();

        return _cachedStore;
    }

    /// <summary>
    /// Get the current store (synchronously)
    /// </summary>
    public virtual Store GetCurrentStore()
    {
        return _cachedStore ?? GetCurrentStoreAsync().GetAwaiter().GetResult();
    }

    /// <summary>
    /// Get the store Id the settings apply to: the current store, or 0 when there is only one store
    /// </summary>
    public virtual async Task<int> GetActiveStoreScopeConfigurationAsync()
    {
        if (_cachedActiveStoreScopeConfiguration.HasValue)
            return _cachedActiveStoreScopeConfiguration.Value;

        _cachedActiveStoreScopeConfiguration = (await _storeService.GetAllStoresAsync()).Count < 2
            ? 0
            : (await GetCurrentStoreAsync())?.Id ?? 0;

        return _cachedActiveStoreScopeConfiguration.Value;
    }

    #endregion
}
