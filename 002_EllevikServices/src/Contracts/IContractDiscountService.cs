using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Services.Contracts;

/// <summary>
/// 合同折扣服务接口
/// </summary>
public partial interface IContractDiscountService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(ContractDiscount entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(ContractDiscount entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(ContractDiscount entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<ContractDiscount> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="contractId">合同ID</param>
    /// <returns></returns>
    Task<IList<ContractDiscount>> GetListAsync(int contractId);
}
