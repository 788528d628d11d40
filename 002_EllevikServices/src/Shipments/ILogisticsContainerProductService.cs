using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Services.Shipments;

/// <summary>
/// 装柜商品表
/// </summary>
public partial interface ILogisticsContainerProductService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">装柜商品表实体类</param>
    Task InsertAsync(LogisticsContainerProduct entity);

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entities">装柜商品表列表</param>
    Task InsertAsync(IList<LogisticsContainerProduct> entities);

    /// <summary>
    /// 添加或修改装柜商品
    /// </summary>
    /// <param name="logisticsId">物流Id</param>
    /// <param name="logisticsContainerId">物流集装箱Id</param>
    /// <param name="orderProductId">订单商品Id</param>
    /// <param name="shippedQuantity">已出货数量</param>
    /// <param name="quantity">数量</param>
    Task InsertOrUpdateAsync(int logisticsId, int logisticsContainerId, int orderProductId, decimal shippedQuantity, decimal quantity = 0m);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">装柜商品表实体类</param>
    Task UpdateAsync(LogisticsContainerProduct entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entities">装柜商品表列表</param>
    Task UpdateAsync(IList<LogisticsContainerProduct> entities);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">装柜商品表实体类</param>
    Task DeleteAsync(LogisticsContainerProduct entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entities">装柜商品表列表</param>
    Task DeleteAsync(IList<LogisticsContainerProduct> entities);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>装柜商品表实体类</returns>
    Task<LogisticsContainerProduct> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取装柜商品表列表
    /// </summary>
    /// <param name="logisticsContainerId">物流集装箱Id</param>
    Task<IList<LogisticsContainerProduct>> GetListAsync(int logisticsContainerId);

    /// <summary>
    /// 获取装柜商品表列表
    /// </summary>
    /// <param name="logisticsContainerIds">物流集装箱Id列表</param>
    Task<IList<LogisticsContainerProduct>> GetListAsync(int[] logisticsContainerIds);

    /// <summary>
    /// 获取装柜商品表列表
    /// </summary>
    /// <param name="begin">开始时间</param>
    /// <param name="end">结束时间</param>
    Task<IList<LogisticsContainerProduct>> GetListAsync(DateTime begin, DateTime end);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="userinfoIds">用户Id集合</param>
    /// <param name="shippedStartDateUtc">装柜开始时间</param>
    /// <param name="shippedEndDateUtc">装柜结束时间</param>
    /// <param name="storeId">门店编号</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="showHidden">指示是否检索隐藏记录的值</param>
    /// <returns>IPagedList</returns>
    Task<IPagedList<LogisticsContainerProduct>> GetPagedListAsync(int[] userinfoIds, DateTime shippedStartDateUtc, DateTime shippedEndDateUtc
        , int storeId = 0, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

    /// <summary>
    /// 检索装柜商品列表
    /// </summary>
    /// <param name="storeId">门店编号</param>
    /// <param name="startDate">开始日期</param>
    /// <param name="endDate">结束日期</param>
    /// <param name="salesId">售货员Id</param>
    /// <param name="productCategoryId">产品分类Id</param>
    /// <param name="customerId">客户Id</param>
    /// <param name="contractId">合同Id</param>
    /// <param name="includeGift">是否包括赠品</param>
    Task<IList<LogisticsContainerProduct>> GetLoadingListAsync(int storeId, DateTime startDate, DateTime endDate
        , int salesId = 0, int productCategoryId = 0, int customerId = 0, int contractId = 0, bool includeGift = false);

    /// <summary>
    /// 检索装柜总金额
    /// </summary>
    /// <param name="storeId">门店编号</param>
    /// <param name="startDate">开始日期</param>
    /// <param name="endDate">结束日期</param>
    /// <param name="salesId">售货员Id</param>
    /// <param name="productCategoryId">产品分类Id</param>
    /// <param name="customerId">客户Id</param>
    /// <param name="contractId">合同Id</param>
    /// <param name="includeGift">是否包括赠品</param>
    Task<decimal> GetLoadingAmountAsync(int storeId, DateTime startDate, DateTime endDate
        , int salesId = 0, int productCategoryId = 0, int customerId = 0, int contractId = 0, bool includeGift = false);

    /// <summary>
    /// 检索装柜总成本
    /// </summary>
    /// <param name="storeId">门店编号</param>
    /// <param name="startDate">开始日期</param>
    /// <param name="endDate">结束日期</param>
    /// <param name="salesId">售货员Id</param>
    /// <param name="productCategoryId">产品分类Id</param>
    /// <param name="customerId">客户Id</param>
    /// <param name="contractId">合同Id</param>
    /// <param name="includeGift">是否包括赠品</param>
    Task<decimal> GetLoadingCostAsync(int storeId, DateTime startDate, DateTime endDate
        , int salesId = 0, int productCategoryId = 0, int customerId = 0, int contractId = 0, bool includeGift = false);

    /// <summary>
    /// 获取装柜商品表列表
    /// </summary>
    /// <param name="logisticsId">物流Id</param>
    Task<IList<LogisticsContainerProduct>> GetListByLogisticsIdAsync(int logisticsId);

    /// <summary>
    /// 获取装柜商品表列表
    /// </summary>
    /// <param name="logisticsIds">物流Id列表</param>
    Task<IList<LogisticsContainerProduct>> GetListByLogisticsIdAsync(int[] logisticsIds);
}
