using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Contracts;

/// <summary>
/// 合同服务接口
/// </summary>
public partial interface IContractService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(Contract entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(Contract entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(Contract entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<Contract> GetEntityByIdAsync(int id);

    /// <summary>
    /// 根据GID获取合同
    /// </summary>
    /// <param name="contractGuid"></param>
    /// <returns></returns>
    Task<Contract> GetContractByGuidAsync(Guid contractGuid);

    /// <summary>
    /// 根据合同编号获取合同
    /// </summary>
    /// <param name="contractNo"></param>
    /// <returns></returns>
    Task<Contract> GetContractByContractNoAsync(string contractNo);

    /// <summary>
    /// 根据指定合同批号获取合同
    /// </summary>
    /// <param name="contractBatch"></param>
    /// <returns></returns>
    Task<Contract> GetContractByContractBatchAsync(string contractBatch);

    /// <summary>
    /// 获取合同数据分页列表
    /// </summary>
    /// <param name="userinfoIds">业务员编号</param>
    /// <param name="contractStatusIds">合同状态</param>
    /// <param name="searchText">搜索内容</param>
    /// <param name="launchStartDateUtc">发起时间开始日期</param>
    /// <param name="launchEndDateUtc">发起时间结束日期</param>
    /// <param name="finishStartDateUtc">完成时间开始日期</param>
    /// <param name="finishEndDateUtc">完成时间结束日期</param>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <param name="showHidden">是否展示逻辑删除数据</param>
    /// <param name="clearingStatus">是否结清状态</param>
    /// <param name="sortType">排序规则</param>
    /// <returns>IList Contract</returns>
    Task<IPagedList<Contract>> GetPagedListAsync(int[] userinfoIds = null, int[] contractStatusIds = null,
        string searchText = "", DateTime? launchStartDateUtc = null, DateTime? launchEndDateUtc = null,
        DateTime? finishStartDateUtc = null, DateTime? finishEndDateUtc = null, int pageIndex = 0,
        int pageSize = int.MaxValue, bool showHidden = false, bool? clearingStatus = null,
        SortType sortType = SortType.LaunchDateDESC, int customerId = 0);

    /// <summary>
    /// Overload keyed by a single customer ID instead of salesperson and status arrays, with one
    /// date range instead of separate launch and finish ranges. Every parameter here and in the
    /// overload above has a default, so a call with no arguments, or with only the named arguments
    /// both share (searchText, pageIndex, pageSize, showHidden), matches both signatures equally
    /// and fails to compile as ambiguous. Pass customerId, a date argument or any other parameter
    /// unique to one overload to pick a signature. A literal null as the first argument binds to
    /// the array overload, since null does not convert to int. Adding a parameter with a default to
    /// either overload does not change this, so keep at least one distinguishing argument at every
    /// call site.
    /// </summary>
    Task<IPagedList<Contract>> GetPagedListAsync(int customerId = 0,
        string searchText = "", DateTime? startDateUtc = null, DateTime? endDateUtc = null, int pageIndex = 0,
        int pageSize = int.MaxValue, bool showHidden = false, int[] userinfoIds = null);

    /// <summary>
    /// 获取合同集合
    /// </summary>
    /// <param name="userinfoIds">业务员编号</param>
    /// <param name="contractStatusIds">合同状态</param>
    /// <param name="launchStartDateUtc">发起时间开始日期</param>
    /// <param name="launchEndDateUtc">发起时间结束日期</param>
    /// <param name="finishStartDateUtc">完成时间开始日期</param>
    /// <param name="finishEndDateUtc">完成时间结束日期</param>
    /// <param name="customerId">客户ID</param>
    /// <param name="clearingStatus">是否结清状态</param>
    /// <returns></returns>
    Task<IList<Contract>> GetListAsync(int storeId = 0, int[] userinfoIds = null, int[] contractStatusIds = null,
        DateTime? launchStartDateUtc = null, DateTime? launchEndDateUtc = null, DateTime? finishStartDateUtc = null,
        DateTime? finishEndDateUtc = null, int customerId = 0, bool? clearingStatus = null);

    /// <summary>
    /// 获取未完成的合同集合
    /// </summary>
    /// <param name="launchEndDateUtc">发起时间结束日期</param>
    /// <returns></returns>
    Task<IList<Contract>> GetUnfinishedListAsync(int storeId = 0, int[] userinfoIds = null,
        DateTime? launchEndDateUtc = null);

    /// <summary>
    /// 根据客户ID获取合同列表
    /// </summary>
    /// <param name="customerId"></param>
    /// <param name="onlyProgress"></param>
    /// <returns></returns>
    Task<IList<Contract>> GetListByCustomerIdAsync(int customerId, bool onlyProgress = false);

    /// <summary>
    /// 获取调货单
    /// </summary>
    /// <param name="contractIds"></param>
    /// <param name="customerId">客户ID</param>
    /// <param name="completedAllotment">是否完成调货</param>
    /// <returns></returns>
    Task<IList<Contract>> GetAllotmentListByCustomerIdAsync(int customerId,
        int[] contractIds, bool completedAllotment);

    /// <summary>
    /// 获取报表使用
    /// </summary>
    /// <param name="customerIds"></param>
    /// <param name="startDate"></param>
    /// <param name="endDate"></param>
    /// <returns></returns>
    Task<IList<Contract>> GetListForReportAsync(int[] customerIds, DateTime? startDate, DateTime? endDate);

    /// <summary>
    /// 重算合同总金额
    /// </summary>
    /// <param name="contractId"></param>
    Task CalculateTotalMoneyAsync(int contractId);

    /// <summary>
    /// 重算合同货补金额
    /// </summary>
    /// <param name="contractId"></param>
    Task CalculateFreightPremiumAsync(int contractId);

    /// <summary>
    /// 重算总实收金额
    /// </summary>
    /// <param name="contractId"></param>
    Task CalculateTotalReceivedAmountAsync(int contractId);

    /// <summary>
    /// 重算合同订单金额
    /// </summary>
    /// <param name="contractId"></param>
    Task CalculateOrderMoneyAsync(int contractId);

    /// <summary>
    /// 获取合同表最后一条记录
    /// </summary>
    /// <returns></returns>
    Task<Contract> GetLastContractAsync();

    /// <summary>
    /// 获取合同门店
    /// </summary>
    /// <param name="contractId"></param>
    /// <returns></returns>
    Task<int> GetContractStoreIdAsync(int contractId);

    /// <summary>
    /// 审核合同
    /// </summary>
    /// <param name="contractId">合同ID</param>
    /// <returns></returns>
    Task<bool> AuditingPassAsync(int contractId);

    /// <summary>
    /// 审核合同不通过
    /// </summary>
    /// <param name="contractId"></param>
    /// <returns></returns>
    Task<bool> AuditingNoPassAsync(int contractId);

    /// <summary>
    /// 完成合同
    /// </summary>
    /// <param name="contractId">合同ID</param>
    /// <returns></returns>
    Task<bool> CompletedContractAsync(int contractId, bool updateCompletedDate = true);

    /// <summary>
    /// 计算合同折扣金额
    /// </summary>
    /// <param name="contractId">合同ID</param>
    Task<bool> CalculateDiscountPriceAsync(int contractId);

    /// <summary>
    /// 获取排序类型列表
    /// </summary>
    /// <returns></returns>
    Task<IEnumerable<SelectListItem>> GetSortTypeSelectListAsync();
}
