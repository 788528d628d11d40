/*
 * Answers store lookups by delegating to the injected store repository: the whole set sorted by
 * ascending Id, or one store by its id, with no cache key and no deleted-row filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Stores;
using Ellevik.Data;

namespace Ellevik.Services.Stores;

/// <summary>
/// 站点服务
/// </summary>
public partial class StoreService : IStoreService
{
    #region Fields

    private readonly IRepository<Store> _storeRepository;

    #endregion

    #region Ctor

    public StoreService(IRepository<Store> storeRepository)
    {
        _storeRepository = storeRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 获取全部站点（按Id）
    /// </summary>
    public virtual async Task<IList<Store>> GetAllStoresAsync()
    {
        // Sorting is applied inside the repository's query callback, so it runs in the database
        // before the list is built.
        return await _storeRepository.GetAllAsync(query => query.OrderBy(s => s.Id));
    }

    /// <summary>
    /// 按Id获取站点
    /// </summary>
    public virtual async Task<Store> GetStoreByIdAsync(int storeId)
    {
        return await _storeRepository.GetByIdAsync(storeId);
    }

    #endregion
}
