using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Services.Contracts;

/// <summary>
/// 合同往来账服务接口
/// </summary>
public partial interface IContractCurrentAccountService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(ContractCurrentAccount entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(ContractCurrentAccount entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(ContractCurrentAccount entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<ContractCurrentAccount> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="currentAccountId">往来账ID</param>
    /// <returns></returns>
    Task<IList<ContractCurrentAccount>> GetListByCurrentAccountIdAsync(int currentAccountId);

    /// <summary>
    /// 根据往来账id数组获取列表
    /// </summary>
    /// <param name="currentAccountIds"></param>
    /// <returns></returns>
    Task<IList<ContractCurrentAccount>> GetListByCurrentAccountIdsAsync(int[] currentAccountIds);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="contractId">合同ID</param>
    /// <returns></returns>
    Task<IList<ContractCurrentAccount>> GetListByContractIdAsync(int contractId);

    /// <summary>
    /// 根据日期获取业务员合同往来账总和
    /// </summary>
    /// <param name="storeId">门店ID</param>
    /// <param name="salesIds">业务员ID数组</param>
    /// <param name="startDateUtc"></param>
    /// <param name="endDateUtc"></param>
    /// <returns></returns>
    Task<decimal> GetContractCurrentAccountTotalMoneyAsync(int storeId, int[] salesIds, DateTime startDateUtc,
        DateTime endDateUtc, int customerId = 0, int contractId = 0);
}
