using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Reports;

namespace Ellevik.Services.Reports;

/// <summary>
/// 年月统计记录接口
/// </summary>
public partial interface IYearMonthStatRecordService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">年月统计记录实体类</param>
    Task InsertAsync(YearMonthStatRecord entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">年月统计记录实体类</param>
    Task UpdateAsync(YearMonthStatRecord entity);

    /// <summary>
    /// 创建或修改记录
    /// </summary>
    /// <param name="yearMonthStatId">年月统计Id</param>
    /// <param name="statType">统计类型</param>
    /// <param name="assoId">关联Id</param>
    /// <param name="key">键</param>
    /// <param name="value">值</param>
    Task InsertOrUpdateAsync(int yearMonthStatId, string statType, int assoId, string key, decimal value);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">年月统计记录实体类</param>
    Task DeleteAsync(YearMonthStatRecord entity);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>年月统计记录实体类</returns>
    Task<YearMonthStatRecord> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取年月统计记录列表
    /// </summary>
    /// <param name="yearMonthStatId">年月统计Id</param>
    /// <param name="statType">统计类型</param>
    /// <param name="assoId">关联Id</param>
    /// <param name="key">键</param>
    Task<IList<YearMonthStatRecord>> GetListAsync(int yearMonthStatId, string statType = "", int assoId = 0, string key = "");

    /// <summary>
    /// 获取年月统计记录实体列表
    /// </summary>
    /// <param name="storeId">门店Id</param>
    /// <param name="year">年</param>
    /// <param name="month">月</param>
    /// <param name="salesId">业务员Id</param>
    /// <param name="statType">统计类型</param>
    /// <param name="assoIds">关联Id列表</param>
    Task<IList<YearMonthStatRecord>> GetRecordListAsync(int storeId, int year, int month, int salesId = 0, string statType = "", int[] assoIds = null);
}
