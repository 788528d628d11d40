using Ellevik.Core;
using Ellevik.Core.Domain.Suppliers;

namespace Ellevik.Services.Suppliers;

public partial interface ISupplierProductPriceService
{
    #region Base

    /// <summary>
    /// 添加供应商产品报价
    /// </summary>
    /// <param name="entity">供应商产品报价</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(SupplierProductPrice entity);

    /// <summary>
    ///  批量添加供应商产品报价
    /// </summary>
    /// <param name="entities">供应商产品报价</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(IList<SupplierProductPrice> entities);

    /// <summary>
    ///  修改供应商产品报价
    /// </summary>
    /// <param name="entity">供应商产品报价</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(SupplierProductPrice entity);

    /// <summary>
    ///  批量修改供应商产品报价
    /// </summary>
    /// <param name="entities">供应商产品报价</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(IList<SupplierProductPrice> entities);


    /// <summary>
    /// 删除供应商产品报价
    /// </summary>
    /// <param name="entity">供应商产品报价</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(SupplierProductPrice entity);

    /// <summary>
    /// 批量删除供应商产品报价
    /// </summary>
    /// <param name="entities">供应商产品报价</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(IList<SupplierProductPrice> entities);

    /// <summary>
    ///  通过编号获取供应商产品报价
    /// </summary> 
    /// <param name="id">编号</param>
    /// <returns>任务线程</returns>
    Task<SupplierProductPrice> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取最新报价
    /// </summary>
    /// <param name="supplierId">供应商编号</param>
    /// <param name="productId">产品编号</param>
    /// <returns>任务线程</returns>
    Task<SupplierProductPrice> GetLatestOfferAsync(int supplierId, int productId);

    /// <summary>
    /// 根据产品编号获取最新报价
    /// </summary>
    /// <param name="supplierId">供应商编号</param>
    /// <param name="productId">产品编号</param>
    /// <param name="areaPrice">产地价格</param>
    /// <returns></returns>
    Task<SupplierProductPrice> GetLatestOfferByProductIdAsync(int supplierId, int productId, decimal areaPrice);

    /// <summary>
    ///  通过询价单编号获取供应商产品报价列表
    /// </summary>
    /// <param name="supplierQuotationId">询价单编号</param>
    /// <returns>任务线程</returns>
    Task<IList<SupplierProductPrice>> GetListAsync(int supplierQuotationId);

    /// <summary>
    /// 分页获取供应商产品报价
    /// </summary> 
    /// <param name="supplierQuotationId">供应商产品报价</param>  
    /// <param name="searchText">关键词</param>
    /// <param name="pageIndex">当前页</param>  
    /// <param name="pageSize">每页显示数量</param>  
    /// <returns>供应商产品报价</returns>
    Task<IPagedList<SupplierProductPrice>> GetPagedListAsync(int supplierQuotationId, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue);

    #endregion
}
