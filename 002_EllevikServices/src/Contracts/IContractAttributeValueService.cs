using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Services.Contracts;

/// <summary>
/// 合同属性值服务接口
/// </summary>
public partial interface IContractAttributeValueService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(ContractAttributeValue entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(ContractAttributeValue entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(ContractAttributeValue entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<ContractAttributeValue> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <returns></returns>
    Task<IList<ContractAttributeValue>> GetListAsync();

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="attributeId">属性ID</param>
    /// <returns></returns>
    Task<IList<ContractAttributeValue>> GetListAsync(int attributeId);
}
