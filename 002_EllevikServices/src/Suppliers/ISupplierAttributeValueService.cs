using Ellevik.Core.Domain.Suppliers;

namespace Ellevik.Services.Suppliers;

public partial interface ISupplierAttributeValueService
{
    #region Base

    /// <summary>
    /// 添加供应商扩展属性值
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(SupplierAttributeValue entity);

    /// <summary>
    /// 修改供应商扩展属性值
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(SupplierAttributeValue entity);

    /// <summary>
    /// 删除供应商扩展属性值
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(SupplierAttributeValue entity);

    /// <summary>
    /// 通过编号获取供应商扩展属性值
    /// </summary>
    /// <param name="id">编号</param>
    /// <returns>任务线程</returns>
    Task<SupplierAttributeValue> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取供应商扩展属性值列表
    /// </summary>
    /// <param name="attributeId">属性编号</param>
    /// <returns>任务线程</returns>
    Task<IList<SupplierAttributeValue>> GetListAsync(int attributeId);

    #endregion
}
