using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Reports;

namespace Ellevik.Services.Reports;

/// <summary>
/// 应收账款统计接口
/// </summary>
public partial interface IReceivableStatService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">应收账款统计实体类</param>
    Task InsertAsync(ReceivableStat entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">应收账款统计实体类</param>
    Task UpdateAsync(ReceivableStat entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">应收账款统计实体类</param>
    Task DeleteAsync(ReceivableStat entity);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>应收账款统计实体类</returns>
    Task<ReceivableStat> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取应收账款统计实体
    /// </summary>
    /// <param name="storeId">门店Id</param>
    /// <param name="year">年</param>
    /// <param name="month">月</param>
    /// <param name="salesId">业务员Id</param>
    Task<ReceivableStat> GetReceivableStatAsync(int storeId, int year, int month, int salesId = 0);

    /// <summary>
    /// 获取应收账款统计实体列表
    /// </summary>
    /// <param name="year">年</param>
    /// <param name="month">月</param>
    /// <param name="salesId">业务员Id</param>
    Task<IList<ReceivableStat>> GetListAsync(int year, int month, int salesId = 0);
}
