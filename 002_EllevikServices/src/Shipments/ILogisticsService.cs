using Ellevik.Core;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Services.Shipments;

public partial interface ILogisticsService
{
    #region Base

    /// <summary>
    /// 添加实体对象
    /// </summary>
    /// <param name="entity">物流</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(Logistics entity);

    /// <summary>
    ///  修改实体对象
    /// </summary>
    /// <param name="entity">物流</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(Logistics entity);

    /// <summary>
    /// 删除实体对象
    /// </summary>
    /// <param name="entity">物流</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(Logistics entity);

    /// <summary>
    ///获取实体对象
    /// </summary> 
    /// <param name="id">编号</param>
    /// <returns>物流</returns>
    Task<Logistics> GetEntityByIdAsync(int id);

    /// <summary>
    ///通过guid获取实体对象
    /// </summary> 
    /// <param name="logisticsGuid">guid</param>
    /// <returns>物流</returns>
    Task<Logistics> GetLogisticsByGuidAsync(Guid logisticsGuid);


    /// <summary>
    /// 通过物流编号获取物流
    /// </summary>
    /// <param name="logisticsNo">物流编号</param>
    /// <returns>物流</returns>
    Task<Logistics> GetLogisticsByNoAsync(string logisticsNo);


    /// <summary>
    ///  分页获取物流（系统用）
    /// </summary> 
    /// <param name="userinfoId">用户编号</param>
    /// <param name="logisticsStatusIds">物流状态</param>
    /// <param name="searchText">关键词</param>
    /// <param name="pageIndex">当前页</param> 
    /// <param name="pageSize">每页显示数量</param> 
    /// <returns>返回物流</returns>
    Task<IPagedList<Logistics>> GetPagedListAsync(int userinfoId = 0, int[] logisticsStatusIds = null, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue);


    /// <summary>
    /// 获取合同全部物流
    /// </summary>
    /// <param name="contractId">合同Id</param>
    /// <param name="onlyShipped">仅已发货</param>
    /// <returns></returns>
    Task<IList<Logistics>> GetListAsync(int contractId, bool onlyShipped = false);

    /// <summary>
    /// 获取合同编号列表对应的物流
    /// </summary>
    /// <param name="contractIds">合同编号数组</param>
    /// <returns></returns>
    Task<IList<Logistics>> GetListByContractIdsAsync(int[] contractIds);

    /// <summary>
    /// 获取时间段内已完成物流
    /// </summary>
    /// <returns></returns>
    Task<IList<Logistics>> GetCompletedListAsync(DateTime? startDate, DateTime? endDate, int freightForwarderId = 0);


    /// <summary>
    /// 通过结算状态获取已完成物流
    /// </summary>
    /// <returns></returns>
    Task<IList<Logistics>> GetListByClearingStatusAsync(int freightForwarderId, LogisticsClearingStatus logisticsClearingStatus);


    /// <summary>
    /// 生成新的物流编号
    /// </summary>
    /// <returns></returns>
    Task<string> GenerateNewLogisticsNoAsync(string firstLetter = "");


    /// <summary>
    /// 通过国家来源地获取物流
    /// </summary>
    /// <param name="countryId">国家</param>
    /// <param name="startDate">开始日期</param>
    /// <param name="endDate">结束日期</param>
    /// <returns></returns>
    Task<IList<Logistics>> GetListByCountryIdAsync(int countryId, DateTime startDate, DateTime endDate);

    /// <summary>
    /// 获取应收货款
    /// </summary>
    /// <param name="storeId">门店编号</param>
    /// <param name="startDate">开始日期</param>
    /// <param name="endDate">结束日期</param>
    /// <param name="salesId">销售编号</param>
    /// <param name="customerId">客户编号</param>
    /// <param name="contractId">合同编号</param>
    /// <returns></returns>
    Task<decimal> GetMonthlyReceivableFreight(int storeId, DateTime startDate, DateTime endDate, int salesId = 0,
        int customerId = 0, int contractId = 0);

    #endregion
}
