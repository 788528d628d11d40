using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.PM;

namespace Ellevik.Services.PM;

/// <summary>
/// Production product service interface
/// </summary>
public interface IProductionProductService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    Task InsertAsync(ProductionProduct entity);

    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    Task InsertAsync(IList<ProductionProduct> entities);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    Task UpdateAsync(ProductionProduct entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    Task UpdateAsync(IList<ProductionProduct> entities);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    Task DeleteAsync(ProductionProduct entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    Task DeleteAsync(IList<ProductionProduct> entities);

    /// <summary>
    /// 通过Id获取属性
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<ProductionProduct> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取列表
    /// </summary>
    /// <param name="productionId"></param>
    /// <returns></returns>
    Task<IList<ProductionProduct>> GetListAsync(int productionId);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="productionId"></param>
    /// <param name="searchText"></param>
    /// <param name="pageIndex"></param>
    /// <param name="pageSize"></param>
    /// <param name="showHidden"></param>
    /// <returns></returns>
    Task<IPagedList<ProductionProduct>> GetPagedListAsync(int productionId, string searchText = "",
        int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

    /// <summary>
    /// 获取列表
    /// </summary>
    /// <param name="productionIds"></param>
    /// <returns></returns>
    Task<IList<ProductionProduct>> GetListAsync(int[] productionIds);
}
