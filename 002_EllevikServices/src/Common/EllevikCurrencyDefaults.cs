using Ellevik.Core.Caching;

namespace Ellevik.Services.Common;

/// <summary>
/// Represents default values related to currencies
/// </summary>
public static class EllevikCurrencyDefaults
{
    #region Caching defaults

    /// <summary>
    /// Gets a key for caching default currency
    /// </summary>
    public static CacheKey CurrencyDefaultCacheKey => new("Ellevik.currency.default");

    #endregion
}
