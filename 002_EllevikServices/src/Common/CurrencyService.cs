/*
 * Reads and updates currencies through one repository. GetListAsync is the shared query that
 * filters and sorts; the default currency and the drop-down list both build on it. Only the
 * default currency goes through the static cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Data;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Common;

/// <summary>
/// 货币服务
/// </summary>
public partial class CurrencyService : ICurrencyService
{
    #region Fields

    private readonly IRepository<Currency> _currencyRepository;
    private readonly IStaticCacheManager _staticCacheManager;

    #endregion

    #region Ctor

    public CurrencyService(IRepository<Currency> currencyRepository,
        IStaticCacheManager staticCacheManager)
    {
        _currencyRepository = currencyRepository;
        _staticCacheManager = staticCacheManager;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 按Id获取货币
    /// </summary>
    public virtual async Task<Currency> GetCurrencyByIdAsync(int currencyId)
    {
        return await _currencyRepository.GetByIdAsync(currencyId, cache => default);
    }

    /// <summary>
    /// 按代码获取货币
    /// </summary>
    public virtual async Task<Currency> GetCurrencyByCodeAsync(string currencyCode)
    {
        // Returns null when no currency has this code; if several share it, the first one the
        // query yields is returned.
        return await _currencyRepository.Table.FirstOrDefaultAsync(c => c.CurrencyCode == currencyCode);
    }

    /// <summary>
    /// 获取默认货币：显示顺序最前的启用货币（与汇率任务取的基准货币相同），经静态缓存
    /// </summary>
    public virtual async Task<Currency> GetDefaultCurrencyAsync()
    {
        var key = _staticCacheManager.PrepareKeyForDefaultCache(EllevikCurrencyDefaults.CurrencyDefaultCacheKey);

        // The acquired value is the first active currency by display order then Id, or null when
        // no currency is active.
        return await _staticCacheManager.GetAsync(key, async () => (await GetListAsync()).FirstOrDefault());
    }

    /// <summary>
    /// 获取货币列表（按显示顺序）；货币不按站点区分，storeId 不筛选
    /// </summary>
    public virtual async Task<IList<Currency>> GetListAsync(int storeId = 0, bool showHidden = false)
    {
        var query = _currencyRepository.Table;
        // With showHidden true, inactive currencies are returned as well.
        if (!showHidden)
            query = query.Where(c => c.Active);

        // ThenBy Id fixes the order of currencies with equal DisplayOrder, which decides the
        // default currency; two at order 1 with Ids 5 and 3 put Id 3 first.
        return await query.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();
    }

    /// <summary>
    /// 货币下拉列表（文本为货币名称，值为货币Id）
    /// </summary>
    public virtual async Task<IList<SelectListItem>> GetCurrencyListAsync()
    {
        // Uses the GetListAsync defaults, so only active currencies appear, in the same order the
        // default lookup uses.
        return (await GetListAsync())
            .Select(c => new SelectListItem { Text = c.CurrencyName, Value = c.Id.ToString() })
            .ToList();
    }

    /// <summary>
    /// 更新货币
    /// </summary>
    public virtual async Task UpdateCurrencyAsync(Currency currency)
    {
        // Only the repository is written here; this method makes no cache call.
        await _currencyRepository.UpdateAsync(currency);
    }

    #endregion
}
