using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Purchases;

namespace Ellevik.Services.Purchases;

/// <summary>
/// 采单商品表
/// </summary>
public partial interface IPurchaseProductService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">采单商品表实体类</param>
    Task InsertAsync(PurchaseProduct entity);

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entities">采单商品表列表</param>
    Task InsertAsync(IList<PurchaseProduct> entities);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">采单商品表实体类</param>
    Task UpdateAsync(PurchaseProduct entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entities">采单商品表列表</param>
    Task UpdateAsync(IList<PurchaseProduct> entities);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">采单商品表实体类</param>
    Task DeleteAsync(PurchaseProduct entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entities">采单商品表列表</param>
    Task DeleteAsync(IList<PurchaseProduct> entities);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>采单商品表实体类</returns>
    Task<PurchaseProduct> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="purchaseId">采单编号</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="showHidden">指示是否检索隐藏记录的值</param>
    /// <returns>IPagedList</returns>
    Task<IPagedList<PurchaseProduct>> GetPagedListAsync(int purchaseId, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

    /// <summary>
    /// 获取采单商品表列表
    /// </summary>
    /// <param name="purchaseId">采单Id</param>
    Task<IList<PurchaseProduct>> GetListAsync(int purchaseId);

    /// <summary>
    /// 获取采单商品表列表
    /// </summary>
    /// <param name="purchaseId">采单Id</param>
    Task<IList<PurchaseProduct>> GetEntityListAsync(int purchaseId);

    /// <summary>
    /// 获取采单商品表列表
    /// </summary>
    /// <param name="purchaseIds">采单Id列表</param>
    Task<IList<PurchaseProduct>> GetListAsync(int[] purchaseIds);

    /// <summary>
    /// 获取采单商品
    /// </summary>
    /// <param name="orderProductId">订单商品表Id</param>
    /// <param name="productCategoryId">商品分类Id</param>
    Task<PurchaseProduct> GetPurchaseProductAsync(int orderProductId, int productCategoryId);
}
