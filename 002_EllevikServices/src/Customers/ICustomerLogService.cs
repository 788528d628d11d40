using Ellevik.Core;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers;

/// <summary>
/// 客户日志服务接口
/// </summary>
public partial interface ICustomerLogService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(CustomerLog entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(CustomerLog entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(CustomerLog entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<CustomerLog> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取客户日志表数据分页列表
    /// </summary>
    /// <param name="customerId"></param>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <param name="showHidden">是否展示逻辑删除数据</param>
    /// <returns>IList CustomerLog</returns>
    Task<IPagedList<CustomerLog>> GetPagedListAsync(int customerId,
        int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);
}
