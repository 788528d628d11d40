using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Stores;

namespace Ellevik.Services.Stores;

/// <summary>
/// 站点服务
/// </summary>
public partial interface IStoreService
{
    /// <summary>
    /// 获取全部站点
    /// </summary>
    Task<IList<Store>> GetAllStoresAsync();

    /// <summary>
    /// 按Id获取站点
    /// </summary>
    Task<Store> GetStoreByIdAsync(int storeId);
}
