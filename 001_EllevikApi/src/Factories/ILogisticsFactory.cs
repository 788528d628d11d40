using Ellevik.Api.Models.Shipments;
using Ellevik.Core;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Api.Factories;

/// <summary>
/// Builds logistics models. The list pre-model and type name depend on an int logistics type. The
/// edit model is prepared within a contract given by its gid string. The notice detail is built
/// from one logistics record, and the order number is looked up by contract id.
/// </summary>
public interface ILogisticsFactory
{
    /// <summary>
    /// 准备物流列表预模型
    /// </summary>
    /// <returns></returns>
    Task<LogisticsListPreModel> PrepareLogisticsListPreModelAsync(int type, LogisticsListPreModel preModel);

    /// <summary>
    /// 准备物流列表模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="logisticsList"></param>
    /// <returns></returns>
    Task<LogisticsPagedListModel> PrepareLogisticsPagedListModelAsync(LogisticsPagedListModel model,
        IPagedList<Logistics> logisticsList);

    /// <summary>
    /// 准备物流模型
    /// </summary>
    /// <param name="contractGid"></param>
    /// <param name="model"></param>
    /// <param name="logistics"></param>
    /// <returns></returns>
    Task<LogisticsModel> PrepareLogisticsModelAsync(string contractGid,
        LogisticsModel model, Logistics logistics);

    /// <summary>
    /// 准备物流通知函详情数据
    /// </summary>
    /// <param name="model"></param>
    /// <param name="logistics"></param>
    /// <returns></returns>
    Task<LogisticsDetailModel> PrepareLogisticsDetailModelAsync(LogisticsDetailModel model, Logistics logistics);

    /// <summary>
    /// 获取合同订单编号
    /// </summary>
    /// <param name="contractId"></param>
    /// <returns></returns>
    Task<string> GetContractOrderNoAsync(int contractId);

    /// <summary>
    /// 获取物流类型
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    Task<string> GetLogisticsTypeNameAsync(int type);
}
