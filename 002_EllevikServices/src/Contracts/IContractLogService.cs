using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Services.Contracts;

/// <summary>
/// 合同日志服务接口
/// </summary>
public partial interface IContractLogService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(ContractLog entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(ContractLog entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(ContractLog entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<ContractLog> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="contractId">合同ID</param>
    /// <returns></returns>
    Task<IList<ContractLog>> GetListAsync(int contractId);

    /// <summary>
    /// 获取分页数据
    /// </summary>
    /// <param name="contractId"></param>
    /// <param name="searchText">搜索内容</param>
    /// <param name="pageIndex"></param>
    /// <param name="pageSize"></param>
    /// <returns></returns>
    Task<IPagedList<ContractLog>> GetPagedListAsync(int contractId, string searchText = "", int pageIndex = 0,
        int pageSize = int.MaxValue);

    /// <summary>
    /// 新增日志
    /// </summary>
    /// <param name="contractLogType">日志类型</param>
    /// <param name="contractId">合同ID</param>
    /// <param name="userinfoId">操作用户ID</param>
    /// <param name="fullMessage">描述</param>
    Task InsertLogAsync(ContractLogType contractLogType, int contractId, int userinfoId, string fullMessage);
}
