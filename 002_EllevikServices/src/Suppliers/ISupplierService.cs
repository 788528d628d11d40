using Ellevik.Core;
using Ellevik.Core.Domain.Suppliers;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Suppliers;

public partial interface ISupplierService
{
    #region Base

    /// <summary>
    /// 添加供应商
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(Supplier entity);

    /// <summary>
    /// 修改供应商
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(Supplier entity);

    /// <summary>
    /// 删除供应商
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(Supplier entity);


    /// <summary>
    /// 通过编号获取供应商
    /// </summary>
    /// <param name="id">编号</param>
    /// <returns>任务线程</returns>
    Task<Supplier> GetEntityByIdAsync(int id);

    /// <summary>
    /// 通过guid获取供应商
    /// </summary>
    /// <param name="supplieGuid">guid</param>
    /// <returns>任务线程</returns>
    Task<Supplier> GetSupplierByGuidAsync(Guid supplieGuid);

    /// <summary>
    /// 通过供应商名称获取供应商
    /// </summary>
    /// <param name="supplierName">供应商名称</param>
    /// <returns>任务线程</returns>
    Task<Supplier> GetSupplierByNameAsync(string supplierName);

    /// <summary>
    /// 分页获取供应商
    /// </summary>
    /// <param name="searchText">公司名称</param>
    /// <param name="pageIndex">当前页</param>
    /// <param name="pageSize">每页显示数量</param>
    /// <param name="showHidden">显示隐藏</param>
    /// <returns>任务线程</returns>
    Task<IPagedList<Supplier>> GetPagedListAsync(string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

    /// <summary>
    /// 获取供应商列表
    /// </summary>
    /// <returns>任务线程</returns>
    Task<IList<Supplier>> GetListAsync();

    /// <summary>
    /// 获取供应商列表
    /// </summary>
    /// <param name="searchName">公司名称关键词</param>
    /// <param name="number">显示数量</param>
    /// <returns>任务线程</returns>
    Task<IList<Supplier>> GetListAsync(string searchName, int number = 8);

    /// <summary>
    /// 获取供应商列表
    /// </summary>
    /// <param name="selfProduced">自产自销</param>
    /// <returns></returns>
    Task<IList<SelectListItem>> GetSupplierListAsync(bool selfProduced = false);

    /// <summary>
    /// 生成新的供应商编号
    /// </summary>
    /// <returns></returns>
    Task<string> GenerateNewSupplierNoAsync(string firstLetter = "");
    #endregion
}
