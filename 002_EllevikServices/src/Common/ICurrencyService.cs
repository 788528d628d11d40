using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Common;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Common;

/// <summary>
/// 货币服务接口
/// </summary>
public partial interface ICurrencyService
{
    /// <summary>
    /// 按Id获取货币
    /// </summary>
    /// <param name="currencyId">货币Id</param>
    Task<Currency> GetCurrencyByIdAsync(int currencyId);

    /// <summary>
    /// 按代码获取货币
    /// </summary>
    /// <param name="currencyCode">货币代码，如 CNY</param>
    Task<Currency> GetCurrencyByCodeAsync(string currencyCode);

    /// <summary>
    /// 获取默认货币（显示顺序最前的启用货币）
    /// </summary>
    Task<Currency> GetDefaultCurrencyAsync();

    /// <summary>
    /// 获取货币列表（按显示顺序）
    /// </summary>
    /// <param name="storeId">站点Id（货币不按站点区分）</param>
    /// <param name="showHidden">是否包含未启用的货币</param>
    Task<IList<Currency>> GetListAsync(int storeId = 0, bool showHidden = false);

    /// <summary>
    /// 货币下拉列表（值为货币Id）
    /// </summary>
    Task<IList<SelectListItem>> GetCurrencyListAsync();

    /// <summary>
    /// 更新货币
    /// </summary>
    /// <param name="currency">货币</param>
    Task UpdateCurrencyAsync(Currency currency);
}
