using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.PM;

namespace Ellevik.Services.PM;

/// <summary>
/// Production service interface
/// </summary>
public interface IProductionService
{
    /// <summary>
    /// Insert
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    Task InsertAsync(Production entity);

    /// <summary>
    /// This overload takes an order id and a category id instead of an entity, and returns an int.
    /// </summary>
    Task<int> InsertAsync(int orderId, int categoryId);

    /// <summary>
    /// Update
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    Task UpdateAsync(Production entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    Task DeleteAsync(Production entity);

    /// <summary>
    /// Batch counterpart of the single-entity delete above.
    /// </summary>
    Task DeleteAsync(IList<Production> entities);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="Id"></param>
    /// <returns></returns>
    Task<Production> GetEntityByIdAsync(int Id);
    /// <summary>
    /// Lookup by Guid, alongside the int id lookup above; the two keys are separate parameters and
    /// are not interchangeable.
    /// </summary>
    Task<Production> GetProductionByGuidAsync(Guid guid);

    /// <summary>
    ///     获取分页列表
    /// </summary>
    /// <param name="storeId"></param>
    /// <param name="categoryId"></param>
    /// <param name="productionStatusId"></param>
    /// <param name="searchText"></param>
    /// <param name="pageIndex"></param>
    /// <param name="pageSize"></param>
    /// <param name="showHidden"></param>
    /// <param name="sortType"></param>
    /// <returns></returns>
    Task<IPagedList<Production>> GetPagedListAsync(int storeId, int categoryId, int productionStatusId = 0,
        string searchText = "",
        int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false,
        SortType sortType = SortType.IdDesc);
    /// <summary>
    /// orderId is required; categoryIds defaults to null.
    /// </summary>
    Task<IList<Production>> GetListAsync(int orderId, int[] categoryIds = null);
}
