using Ellevik.Core;
using Ellevik.Core.Domain.Suppliers;

namespace Ellevik.Services.Suppliers;

public partial interface ISupplierQuotationService
{
    #region Base

    /// <summary>
    /// 添加供应商产品询单
    /// </summary>
    /// <param name="entity">供应商产品询单</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(SupplierQuotation entity);

    /// <summary>
    /// 修改供应商产品询单
    /// </summary>
    /// <param name="entity">供应商产品询单</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(SupplierQuotation entity);

    /// <summary>
    /// 删除供应商产品询单
    /// </summary>
    /// <param name="entity">供应商产品询单</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(SupplierQuotation entity);

    /// <summary>
    /// 通过编号获取供应商产品询单
    /// </summary>
    /// <param name="id">供应商产品询单编号</param>
    /// <returns>任务线程</returns>
    Task<SupplierQuotation> GetEntityByIdAsync(int id);

    /// <summary>
    /// 分页获取供应商产品询单
    /// </summary>
    /// <param name="supplierId">供应商编号</param>  
    /// <param name="searchText">搜索关键词</param>
    /// <param name="status">状态</param>  
    /// <param name="pageIndex">当前页</param>  
    /// <param name="pageSize">每页显示数量</param>  
    /// <param name="showHidden">显示隐藏</param>
    /// <returns>任务线程</returns>
    Task<IPagedList<SupplierQuotation>> GetPagedListAsync(int supplierId = 0, string searchText = "", int status = 0,
       int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

    #endregion
}
