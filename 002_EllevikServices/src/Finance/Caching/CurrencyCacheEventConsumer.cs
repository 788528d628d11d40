/*
 * On a Currency change, passes the default-currency cache key, the "Currency" label and the entity
 * to the base class's RemoveAsync, instead of deferring to the base ClearCacheAsync.
 */
using Ellevik.Core.Domain.Common;
using Ellevik.Services.Caching;
using Ellevik.Services.Common;

namespace Ellevik.Services.Finance.Caching;

/// <summary>
/// Represents currency cache event consumer
/// </summary>
public class CurrencyCacheEventConsumer : CacheEventConsumer<Currency>
{
    protected override async Task ClearCacheAsync(Currency entity)
    {
        await RemoveAsync(EllevikCurrencyDefaults.CurrencyDefaultCacheKey, "Currency", entity);
    }
}
