using Ellevik.Core.Domain.Customers;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Customers;

/// <summary>
/// 客户属性值服务接口
/// </summary>
public partial interface ICustomerAttributeValueService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(CustomerAttributeValue entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(CustomerAttributeValue entity);

    /// <summary>
    /// 更新列表
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    Task UpdateAsync(IList<CustomerAttributeValue> entities);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(CustomerAttributeValue entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<CustomerAttributeValue> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <returns></returns>
    Task<IList<CustomerAttributeValue>> GetListAsync();

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="attributeId">属性ID</param>
    /// <returns></returns>
    Task<IList<CustomerAttributeValue>> GetListAsync(int attributeId);

    /// <summary>
    /// 获取列表
    /// </summary>
    /// <param name="attributeId">类型ID</param>
    /// <returns></returns>
    Task<IEnumerable<SelectListItem>> GetSelectListAsync(int attributeId);

    /// <summary>
    /// 获取列表
    /// </summary>
    /// <param name="customerAttributeKey">类型键</param>
    /// <returns></returns>
    Task<IEnumerable<SelectListItem>> GetSelectListAsync(string customerAttributeKey);
}
