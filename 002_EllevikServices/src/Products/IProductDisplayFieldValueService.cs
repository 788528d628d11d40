using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Services.Products;

/// <summary>
/// 产品列表显示项的值接口
/// </summary>
public partial interface IProductDisplayFieldValueService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">产品列表显示项实体类</param>
    Task InsertAsync(ProductDisplayFieldValue entity);

    /// <summary>
    /// 添加或修改属性值
    /// </summary>
    /// <param name="productId">商品Id</param>
    /// <param name="sourceProductId">依赖商品Id</param>
    /// <param name="categoryBomId">组合品Bom分类</param>
    /// <param name="productAttributeId">商品属性Id</param>
    /// <param name="attributeValue">属性值</param>
    Task InsertOrUpdateAttributeAsync(int productId, int sourceProductId, int categoryBomId, int productAttributeId, string attributeValue);
    
    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity">产品列表显示项实体类</param>
    Task UpdateAsync(ProductDisplayFieldValue entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">产品列表显示项实体类</param>
    Task DeleteAsync(ProductDisplayFieldValue entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entities">产品列表显示项列表</param>
    Task DeleteAsync(IList<ProductDisplayFieldValue> entities);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>产品列表显示项</returns>
    Task<ProductDisplayFieldValue> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取产品列表显示项列表
    /// </summary>
    /// <param name="productId">商品编号</param>
    /// <returns>产品列表显示项列表</returns>
    Task<IList<ProductDisplayFieldValue>> GetListAsync(int productId);
    
    /// <summary>
    /// 获取产品列表显示项列表
    /// </summary>
    /// <param name="productIds">商品编号列表</param>
    /// <returns>产品列表显示项列表</returns>
    Task<IList<ProductDisplayFieldValue>> GetListAsync(int[] productIds);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="userinfoId">业务员Id</param>
    /// <param name="customerId">客户Id</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <returns>值列表</returns>
    Task<IPagedList<ProductDisplayFieldValue>> GetPagedListAsync(int userinfoId = 0, int customerId = 0, int pageIndex = 0, int pageSize = int.MaxValue);

    /// <summary>
    /// 获取有值的产品列表显示项列表
    /// </summary>
    /// <param name="productId">商品编号</param>
    /// <returns>产品列表显示项列表</returns>
    Task<IList<ProductDisplayFieldValue>> GetClearListAsync(int productId);
    
    /// <summary>
    /// 通过productId批量删除ProductDisplayFieldValue
    /// </summary>
    /// <param name="productId">商品编号</param>
    Task DeleteListByProductIdAsync(int productId);
}
