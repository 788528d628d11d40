using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Suppliers;

public partial interface ISupplierProductService
{
    #region Base

    /// <summary>
    /// 添加供应商产品
    /// </summary>
    /// <param name="entity">供应商产品</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(SupplierProduct entity);

    /// <summary>
    /// 修改供应商产品
    /// </summary>
    /// <param name="entity">供应商产品</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(SupplierProduct entity);

    /// <summary>
    /// 删除供应商产品
    /// </summary>
    /// <param name="entity">供应商产品</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(SupplierProduct entity);

    /// <summary>
    /// 根据编号获取供应商产品
    /// </summary>
    /// <param name="id">供应商产品编号</param>
    /// <returns>任务线程</returns>
    Task<SupplierProduct> GetEntityByIdAsync(int id);

    /// <summary>
    /// 通过供应商编号获取供应商产品列表
    /// </summary>
    /// <param name="supplierId">供应商编号</param>
    /// <param name="productCategoryId">产品类别编号</param>
    /// <param name="searchText">关键词</param>
    /// <param name="pageIndex">当前页</param>
    /// <param name="pageSize">每页显示条数</param>
    /// <returns>任务线程</returns>
    Task<IPagedList<SupplierProduct>> GetListBySupplierIdAsync(int supplierId, int productCategoryId = 0, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue);

    /// <summary>
    /// 通过系统产品编号获取供应商产品
    /// </summary>
    /// <param name="productId">系统产品编号</param>
    /// <returns>任务线程</returns>
    Task<IList<SupplierProduct>> GetListByProductIdAsync(int productId);

    /// <summary>
    /// 通过系统产品编号数组获取供应商产品
    /// </summary>
    /// <param name="productIds">系统产品编号数组</param>
    /// <returns>任务线程</returns>
    Task<IList<SupplierProduct>> GetListByProductIdsAsync(int[] productIds);


    /// <summary>
    /// 依据产品信息保存供应商产品
    /// </summary>
    /// <param name="product">产品</param>
    /// <param name="supplierGids">供应商guid数组</param>
    Task SaveSupplierProductAsync(Product product, string[] supplierGids);


    /// <summary>
    /// 通过产品编号获取指定绑定供应商
    /// </summary>
    /// <param name="productId">产品编号</param>
    /// <returns>任务线程</returns>
    Task<IList<SelectListItem>> GetSupplierListByProductIdAsync(int productId);



    #endregion
}
