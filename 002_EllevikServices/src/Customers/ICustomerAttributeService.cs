using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers;

/// <summary>
/// 客户属性服务接口
/// </summary>
public partial interface ICustomerAttributeService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(CustomerAttribute entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(CustomerAttribute entity);

    /// <summary>
    /// 更新列表
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    Task UpdateAsync(IList<CustomerAttribute> entities);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(CustomerAttribute entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<CustomerAttribute> GetEntityByIdAsync(int id);

    /// <summary>
    /// 根据键获取客户属性
    /// </summary>
    /// <param name="key">key</param>
    /// <returns></returns>
    Task<CustomerAttribute> GetCustomerAttributeByKeyAsync(string key);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="onlyDisplay">只显示在列表中</param>
    /// <returns></returns>
    Task<IList<CustomerAttribute>> GetListAsync(bool onlyDisplay = false);
}
