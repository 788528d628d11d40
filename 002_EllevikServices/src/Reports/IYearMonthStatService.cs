using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Reports;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Services.Reports;

/// <summary>
/// 年月统计接口
/// </summary>
public partial interface IYearMonthStatService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">年月统计实体类</param>
    Task InsertAsync(YearMonthStat entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">年月统计实体类</param>
    Task UpdateAsync(YearMonthStat entity);
        
    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">年月统计实体类</param>
    Task DeleteAsync(YearMonthStat entity);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>年月统计实体类</returns>
    Task<YearMonthStat> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取年月统计实体
    /// </summary>
    /// <param name="storeId">门店Id</param>
    /// <param name="year">年</param>
    /// <param name="month">月</param>
    /// <param name="salesId">业务员Id</param>
    Task<YearMonthStat> GetYearMonthStatAsync(int storeId, int year, int month, int salesId = 0);

    /// <summary>
    /// 获取上月年月统计实体
    /// </summary>
    /// <param name="storeId">门店Id</param>
    /// <param name="year">年</param>
    /// <param name="month">月</param>
    /// <param name="salesId">业务员Id</param>
    Task<YearMonthStat> GetPreviousYearMonthStatAsync(int storeId, int year, int month, int salesId = 0);

    /// <summary>
    /// 获取年月统计实体列表
    /// </summary>
    /// <param name="year">年</param>
    /// <param name="month">月</param>
    /// <param name="salesId">业务员Id</param>
    Task<IList<YearMonthStat>> GetListAsync(int year, int month, int salesId = 0);

    /// <summary>
    /// 根据物流计算统计
    /// </summary>
    /// <param name="logistics">物流</param>
    /// <param name="operateType">操作类型: delete / 空字符串</param>
    Task CalculateStatByShippedAsync(Logistics logistics, string operateType = "");

    /// <summary>
    /// 根据收款单计算统计
    /// </summary>
    /// <param name="currentAccount">来往帐</param>
    /// <param name="operateType">操作类型: delete / 空字符串</param>
    Task CalculateStatByPaymentAsync(CurrentAccount currentAccount, string operateType = "");
}
