using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Services.Contracts;

/// <summary>
/// 合同运输方式服务接口
/// </summary>
public partial interface IContractShippingService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(ContractShipping entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(ContractShipping entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(ContractShipping entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<ContractShipping> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取合同运输方式数据分页列表
    /// </summary>
    /// <param name="contractId">合同ID</param>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <param name="showHidden">是否展示逻辑删除数据</param>
    /// <returns>IList ContractShipping</returns>
    Task<IPagedList<ContractShipping>> GetPagedListAsync(int contractId, int pageIndex = 0,
        int pageSize = int.MaxValue, bool showHidden = false);
}
