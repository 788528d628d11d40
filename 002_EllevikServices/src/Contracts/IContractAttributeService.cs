using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Services.Contracts;

/// <summary>
/// 合同属性服务接口
/// </summary>
public partial interface IContractAttributeService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(ContractAttribute entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(ContractAttribute entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(ContractAttribute entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<ContractAttribute> GetEntityByIdAsync(int id);

    /// <summary>
    /// 根据键获取合同属性
    /// </summary>
    /// <param name="key">键</param>
    /// <returns></returns>
    Task<ContractAttribute> GetContractAttributeByKeyAsync(string key);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="onlyListDisplay">只显示在列表中</param>
    /// <returns></returns>
    Task<IList<ContractAttribute>> GetListAsync(bool onlyListDisplay = false);
}
