using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Services.Reports;

/// <summary>
/// 报表统计
/// </summary>
public partial interface IReportService
{
    /// <summary>
    /// 计算已出货数量
    /// </summary>
    /// <param name="storeId">门店Id</param>
    /// <param name="salesIds">售货员Id列表</param>
    /// <param name="loadingStartDateUtc">开始日期</param>
    /// <param name="loadingEndDateUtc">结束日期</param>
    Task<decimal> GetShippedQuantityAsync(int storeId, int[] salesIds, DateTime loadingStartDateUtc, DateTime loadingEndDateUtc);

    /// <summary>
    /// 计算已出货金额(成本金额)
    /// </summary>
    /// <param name="storeId">门店Id</param>
    /// <param name="salesIds">售货员Id</param>
    /// <param name="loadingStartDateUtc">开始日期</param>
    /// <param name="loadingEndDateUtc">结束日期</param>
    Task<decimal> GetShippedCostTotal(int storeId, int[] salesIds, DateTime loadingStartDateUtc, DateTime loadingEndDateUtc);

    /// <summary>
    /// 计算已出货金额(合同价)
    /// </summary>
    /// <param name="storeId">门店Id</param>
    /// <param name="salesIds">售货员Id</param>
    /// <param name="loadingStartDateUtc">开始日期</param>
    /// <param name="loadingEndDateUtc">结束日期</param>
    /// <param name="contractId">合同Id</param>
    Task<decimal> GetShippedContractPriceTotal(int storeId, int[] salesIds, DateTime loadingStartDateUtc, DateTime loadingEndDateUtc, int contractId = 0);

    /// <summary>
    /// 获取合同列表
    /// </summary>
    /// <param name="storeId">门店Id</param>
    /// <param name="userinfoIds">业务员Id列表</param>
    /// <param name="contractStatusIds">合同状态Id列表</param>
    /// <param name="searchText">搜索文本</param>
    /// <param name="loadingStartDateUtc">开始日期</param>
    /// <param name="loadingEndDateUtc">结束日期</param>
    Task<IList<Contract>> GetContractListAsync(int storeId, int[] userinfoIds = null, int[] contractStatusIds = null, string searchText = "", DateTime? loadingStartDateUtc = null, DateTime? loadingEndDateUtc = null);

    /// <summary>
    /// 计算应收账款统计
    /// </summary>
    /// <param name="receivableStatId">应收账款统计Id</param>
    /// <param name="year">年</param>
    /// <param name="month">月</param>
    /// <param name="storeId">门店Id</param>
    /// <param name="salesId">业务员Id</param>
    Task CalculateReceivableStatAsync(int receivableStatId = 0, int year = 0, int month = 0, int storeId = 0, int salesId = 0);
}
