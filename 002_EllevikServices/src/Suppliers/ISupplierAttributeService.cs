using Ellevik.Core.Domain.Suppliers;

namespace Ellevik.Services.Suppliers;

public partial interface ISupplierAttributeService
{
    #region Base

    /// <summary>
    /// 添加供应商扩展属性
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(SupplierAttribute entity);

    /// <summary>
    /// 修改供应商扩展属性
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(SupplierAttribute entity);

    /// <summary>
    /// 删除供应商扩展属性
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(SupplierAttribute entity);

    /// <summary>
    /// 通过编号获取供应商扩展属性
    /// </summary>
    /// <param name="id">编号</param>
    /// <returns>任务线程</returns>
    Task<SupplierAttribute> GetEntityByIdAsync(int id);

    /// <summary>
    /// 通过键获取供应商扩展属性
    /// </summary>
    /// <param name="key">键</param>
    /// <returns>任务线程</returns>
    Task<SupplierAttribute> GetSupplierAttributeByKeyAsync(string key);

    /// <summary>
    ///  获取供应商扩展属性列表
    /// </summary>
    /// <param name="onlyListDisplay">仅显示在列表中的属性</param>
    /// <returns>任务线程</returns>
    Task<IList<SupplierAttribute>> GetListAsync(bool onlyListDisplay = false);

    #endregion
}
