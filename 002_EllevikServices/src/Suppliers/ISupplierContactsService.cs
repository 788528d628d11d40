using Ellevik.Core;
using Ellevik.Core.Domain.Suppliers;

namespace Ellevik.Services.Suppliers;

public partial interface ISupplierContactsService
{
    #region Base

    /// <summary>
    /// 添加供应商联系
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(SupplierContacts entity);

    /// <summary>
    /// 修改供应商联系
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(SupplierContacts entity);

    /// <summary>
    /// 删除供应商联系
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(SupplierContacts entity);


    /// <summary>
    /// 通过编号获取供应商联系
    /// </summary>
    /// <param name="id">编号</param>
    /// <returns>任务线程</returns>
    Task<SupplierContacts> GetEntityByIdAsync(int id);

    /// <summary>
    /// 通过guid获取供应商联系
    /// </summary>
    /// <param name="guid">guid</param>
    /// <returns>任务线程</returns>
    Task<SupplierContacts> GetEntityByGuidAsync(Guid guid);

    /// <summary>
    /// 分页获取供应商联系
    /// </summary>
    /// <param name="supplierId">供应商编号</param>
    /// <param name="pageIndex">当前页</param>
    /// <param name="pageSize">每页显示条数</param>
    /// <param name="showHidden">显示隐藏</param>
    /// <returns>任务线程</returns>
    Task<IPagedList<SupplierContacts>> GetPagedListAsync(int supplierId = 0, int pageIndex = 0, int pageSize = int.MaxValue,
        bool showHidden = false);

    #endregion
}
