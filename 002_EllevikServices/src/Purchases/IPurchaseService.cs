using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Purchases;

namespace Ellevik.Services.Purchases;

/// <summary>
/// 采单管理类
/// </summary>
public partial interface IPurchaseService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">采单表实体类</param>
    Task InsertAsync(Purchase entity);

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entities">采单表列表</param>
    Task InsertAsync(IList<Purchase> entities);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">采单表实体类</param>
    Task UpdateAsync(Purchase entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entities">采单表列表</param>
    Task UpdateAsync(IList<Purchase> entities);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">采单表实体类</param>
    Task DeleteAsync(Purchase entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entities">采单表列表</param>
    Task DeleteAsync(IList<Purchase> entities);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>采单表实体类</returns>
    Task<Purchase> GetEntityByIdAsync(int id);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="purchaseGuid">指定guid</param>
    /// <returns>采单表实体类</returns>
    Task<Purchase> GetPurchaseByGuidAsync(Guid purchaseGuid);

    /// <summary>
    /// 获取采单表列表
    /// </summary>
    /// <param name="orderId">订单Id</param>
    Task<IList<Purchase>> GetListAsync(int orderId);

    /// <summary>
    /// 获取采单表列表
    /// </summary>
    /// <param name="orderIds">订单Id列表</param>
    Task<IList<Purchase>> GetListAsync(int[] orderIds);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="storeId">门店编号</param>
    /// <param name="productCategoryId">产品分类</param>
    /// <param name="purchaseStatusId">采单状态</param>
    /// <param name="searchText">搜索文本</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="showHidden">指示是否检索隐藏记录的值</param>
    /// <returns>IPagedList</returns>
    Task<IPagedList<Purchase>> GetPagedListAsync(int productCategoryId = 0, int purchaseStatusId = 0, int storeId = 0, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue,
        bool showHidden = false);

    /// <summary>
    /// 检索采购单是否已下(以订单+产品类型判断)
    /// </summary>
    /// <param name="productCategory">产品分类</param>
    /// <param name="orderId">订单Id</param>
    Task<bool> ExistPurchaseAsync(int productCategory, int orderId);

    /// <summary>
    /// 创建新的采单号
    /// </summary>
    /// <param name="productCategory">采购单产品分类</param>
    string CreatePurchaseNo(int productCategory);
}
