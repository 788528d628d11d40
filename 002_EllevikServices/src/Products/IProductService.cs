using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Products;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Products;

/// <summary>
/// 产品服务接口
/// </summary>
public partial interface IProductService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">产品实体类</param>
    Task InsertAsync(Product entity);

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entities">产品列表</param>
    Task InsertAsync(IList<Product> entities);

    /// <summary>
    /// 创建或修改产品，如有则修改，没有则创建产品
    /// </summary>
    /// <param name="productNo">产品编号</param>
    /// <param name="productCategoryId">产品分类</param>
    /// <param name="brandId">品牌</param>
    Task<Product> InsertOrUpdateProductAsync(string productNo, int productCategoryId, int brandId);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">产品实体类</param>
    Task UpdateAsync(Product entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entities">产品列表</param>
    Task UpdateAsync(IList<Product> entities);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">产品实体类</param>
    Task DeleteAsync(Product entity);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>产品实体类</returns>
    Task<Product> GetEntityByIdAsync(int id);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="productGuid">商品编号</param>
    /// <returns>产品实体类</returns>
    Task<Product> GetProductByGuidAsync(Guid productGuid);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="productNo">产品编号</param>
    /// <returns>产品实体类</returns>
    Task<Product> GetProductByNoAsync(string productNo);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="productCategoryId">分类编号</param>
    /// <param name="brandId">品牌编号</param>
    /// <param name="searchText">搜索文本</param>
    /// <param name="showWarehouseProduct">指示是否检索仓库商品的值</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="showHidden">指示是否检索隐藏记录的值</param>
    /// <param name="sortType">排序类型</param>
    /// <returns>IPagedList</returns>
    Task<IPagedList<Product>> GetPagedListAsync(int productCategoryId = 0, int? brandId = null, string searchText = "", bool showWarehouseProduct = false,
        int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false, SortType sortType = SortType.DisplayOrder);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="categoryId">分类编号</param>
    /// <param name="brandId">品牌编号</param>
    /// <param name="searchText">搜索文本</param>
    /// <param name="filterStr">过滤字符||分隔</param>
    /// <param name="showWarehouseProduct">指示是否检索仓库商品的值</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="showHidden">指示是否检索隐藏记录的值</param>
    /// <param name="lastUpdateTime">最后更新时间</param>
    /// <returns>IPagedList</returns>
    Task<IPagedList<Product>> GetPagedListAsync2(int categoryId = 0, int? brandId = null, string searchText = "", string filterStr = "", bool showWarehouseProduct = false
        , int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false, DateTime? lastUpdateTime = null, string searchText1 = "", string searchText2 = "", string searchText3 = "");

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="categoryId">分类编号</param>
    /// <param name="brandIds">品牌编号列表</param>
    /// <param name="searchText">搜索文本</param>
    /// <param name="filterStr">过滤字符||分隔</param>
    /// <param name="showWarehouseProduct">指示是否检索仓库商品的值</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="showHidden">指示是否检索隐藏记录的值</param>
    /// <returns>IPagedList</returns>
    Task<IPagedList<Product>> GetPagedListAsync3(int categoryId = 0, int[] brandIds = null, string searchText = "", string filterStr = "", bool showWarehouseProduct = false
        , int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

    /// <summary>
    /// 获取商品信息
    /// </summary>
    /// <param name="productNo">商品编号</param>
    /// <param name="categoryId">分类编号</param>
    Task<Product> GetProductByProductNoAsync(string productNo, int categoryId = 0);

    /// <summary>
    /// 根据商品Id获取商品列表
    /// </summary>
    /// <param name="productIds">商品Id集合</param>
    Task<IList<Product>> GetListAsync(int[] productIds);

    /// <summary>
    /// 根据商品编号获取商品列表
    /// </summary>
    /// <param name="productNos">商品编号</param>
    Task<IList<Product>> GetListByProductNoAsync(string[] productNos);

    /// <summary>
    /// 根据供应商Id获取商品列表
    /// </summary>
    /// <param name="supplierId">供应商Id</param>
    Task<IList<Product>> GetListBySupplierIdAsync(int supplierId);

    /// <summary>
    /// 获取商品的属性字段以外的其他字段列表
    /// </summary>
    /// <param name="productId">商品Id</param>
    Task<List<ProductField>> GetProductFieldListByCacheAsync(int productId);

    /// <summary>
    /// 获取商品字段列表
    /// </summary>
    Task<Dictionary<string, object>> GetProductParametersAsync(int productId);

    /// <summary>
    /// 检测产品编号是否重复
    /// </summary>
    /// <param name="productNo">产品编号</param>
    /// <param name="categoryId">产品分类</param>
    /// <param name="productId">产品编号</param>
    Task<bool> CheckProductNoAsync(string productNo, int categoryId = 0, int productId = 0);

    /// <summary>
    /// 检测产品名称是否重复
    /// </summary>
    /// <param name="productName">产品名称</param>
    /// <param name="supplierId">供应商Id</param>
    /// <param name="productId">产品编号</param>
    Task<bool> CheckProductNameAsync(string productName, int supplierId, int productId = 0);

    /// <summary>
    /// 获取不超过3级的配件列表(包括配件)
    /// </summary>
    /// <param name="productId">商品编号</param>
    /// <returns>值[商品以及7级以下配件商品Id,父商品的Id]</returns>
    Task<int[]> GetProductAndSubIdListAsync(int productId);

    /// <summary>
    /// 获取客户可使用商品列表
    /// </summary>
    /// <param name="categoryId">分类编号</param>
    /// <param name="brandId">品牌编号</param>
    /// <param name="categoryBomId">组合品Bom分类</param>
    /// <param name="productBom">组合品Bom对象</param>
    Task<IList<Product>> GetListAsync2(int categoryId, int? brandId = null, int categoryBomId = 0, ProductBom productBom = null);

    /// <summary>
    /// 获取客户可使用商品列表分页列表
    /// </summary>
    /// <param name="customerId">客户Id</param>
    /// <param name="categoryId">分类编号</param>
    /// <param name="brandId">品牌编号</param>
    /// <param name="bomProductId">BOM商品Id</param>
    /// <param name="searchText">搜索文本</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="showHidden">指示是否检索隐藏记录的值</param>
    /// <returns>IPagedList</returns>
    Task<IPagedList<Product>> GetPageListForCustomerAsync(int customerId, int categoryId = 0, int? brandId = null, int bomProductId = 0, string searchText = ""
        , int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

    /// <summary>
    /// 获取商品成本金额
    /// </summary>
    /// <param name="productId">商品Id</param>
    /// <param name="supplierId">供应商Id</param>
    /// <param name="rate">汇率</param>
    Task<decimal> CalculateProductCostAsync(int productId, int supplierId, decimal rate = 0);

    /// <summary>
    /// 入库
    /// </summary>
    /// <param name="productId">商品Id</param>
    /// <param name="inQuantity">入库数量</param>
    /// <returns>更新成功返回true，更新失败返回false</returns>
    Task<bool> InStockAsync(int productId, decimal inQuantity);

    /// <summary>
    /// 商品出库
    /// </summary>
    /// <param name="productId">商品ID</param>
    /// <param name="outQuantity">出库数量</param>
    /// <returns>更新成功返回true，更新失败返回false</returns>
    Task<bool> OutStockAsync(int productId, decimal outQuantity);

    /// <summary>
    /// 锁定库存
    /// </summary>
    /// <param name="productId">商品Id</param>
    /// <param name="lockQuantity">锁定数量</param>
    /// <returns>更新成功返回true，更新失败返回false</returns>
    Task<bool> LockStockAsync(int productId, decimal lockQuantity);

    /// <summary>
    /// 解锁定库存
    /// </summary>
    /// <param name="productId">商品ID</param>
    /// <param name="outLockQuantity">解锁定数量</param>
    /// <returns>更新成功返回true，更新失败返回false</returns>
    Task<bool> OutLockStockAsync(int productId, decimal outLockQuantity);

    /// <summary>
    /// 获取托号列表
    /// </summary>
    /// <param name="insertNone">是否插入无</param>
    Task<IList<SelectListItem>> GetPalletListAsync(bool insertNone = true);

    /// <summary>
    /// 更新商品名称
    /// </summary>
    Task<bool> GetUpdateFieldRecordAsync(int productId);

    /// <summary>
    /// 自动生成商品编号
    /// </summary>
    /// <param name="firstLetter">首字母</param>
    Task<string> GenerateNewProductNoAsync(string firstLetter = "");
}
