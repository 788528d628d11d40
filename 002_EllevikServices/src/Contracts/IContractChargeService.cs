using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Services.Contracts;

/// <summary>
/// 合同费用用服务接口
/// </summary>
public partial interface IContractChargeService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(ContractCharge entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(ContractCharge entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(ContractCharge entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<ContractCharge> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="contractId">合同ID</param>
    /// <returns></returns>
    Task<IList<ContractCharge>> GetListAsync(int contractId);
}
