using Ellevik.Api.Framework.Models;
namespace Ellevik.Api.Models.Shipments;
/// <summary>
/// 物流详细实体模型
/// </summary>
public class LogisticsDetailModel
{
    /// <summary>
    /// 物流主体模型
    /// </summary>
    public LogisticsDetailModel()
    {
        // The collections start non-null so a new detail model can be filled or serialized without
        // null checks. Gid keeps its null default until assigned, despite the non-nullable type.
        // HeaderData is a shared empty array exposed only as an enumerable, so headers are set by
        // replacing it.
        this.HeaderData = Array.Empty<TableOptionsModel>();
        // A shipment with no containers serializes as an empty array rather than null, so
        // consumers can iterate it without a null check.
        this.LogisticsContainerList = [];
    }
    /// <summary>
    ///  物流单号
    /// </summary>
    public string? LogisticsNo { get; set; }
    /// <summary>
    /// 物流Gid
    /// </summary>
    public string Gid { get; set; } = default!;
    /// <summary>
    /// 合同编号
    /// </summary>
    public string? ContractNo { get; set; }
    /// <summary>
    /// 合同批次
    /// </summary>
    public string? ContractBatch { get; set; }
    /// <summary>
    /// 贸易国家名称
    /// </summary>
    public string? CountryName { get; set; }
    /// <summary>
    /// 运输方式名称
    /// </summary>
    public string? DeliveryTypeName { get; set; }

    /// <summary>
    /// 是否分批出货
    /// </summary>
    public bool IsSplitShipment { get; set; }

    /// <summary>
    /// 是否集装箱下载模式
    /// </summary>
    public bool IsContainerLoadPlan { get; set; }

    /// <summary>
    /// 外销币种
    /// </summary>
    public string? CurrencyCode { get; set; }

    /// <summary>
    /// 运输方式编号
    /// </summary>
    public int DeliveryTypeId { get; set; }
    /// <summary>
    /// 应收运费
    /// </summary>
    public decimal ReceivableFreight { get; set; }
    /// <summary>
    /// 装运港
    /// </summary>
    public string? PlaceOfDispatch { get; set; }
    /// <summary>
    /// 目地港
    /// </summary>
    public string? PortOfDestination { get; set; }
    /// <summary>
    /// 截止日期
    /// </summary>
    public string? EndDate { get; set; }
    /// <summary>
    /// 物流公司
    /// </summary>
    public string? LogisticsCompany { get; set; }
    /// <summary>
    /// 运输天数
    /// </summary>
    public string? ShippingDays { get; set; }
    /// <summary>
    /// 第三方物流公司名称
    /// </summary>
    public string? FreightForwarderName { get; set; }
    /// <summary>
    /// 出货日期
    /// </summary>
    public string? OrderShipDate { get; set; }
    /// <summary>
    /// 预估运费
    /// </summary>
    public string? EstimatedFreight { get; set; }
    /// <summary>
    /// 预估国内段
    /// </summary>
    public string? EstimatedInland { get; set; }
    /// <summary>
    /// 预估赔偿费
    /// </summary>
    public string? EstimatedPremium { get; set; }
    /// <summary>
    /// 运费
    /// </summary>
    public string? Freight { get; set; }
    /// <summary>
    /// 内陆段运费
    /// </summary>
    public string? Inland { get; set; }
    /// <summary>
    /// 保险费
    /// </summary>
    public string? Premium { get; set; }
    /// <summary>
    /// 预计装柜日期
    /// </summary>
    public string? ExpectedLoadingDate { get; set; }
    /// <summary>
    /// 装柜日期
    /// </summary>
    public string? LoadingDate { get; set; }
    /// <summary>
    /// 出货日期
    /// </summary>
    public string? ShippingDate { get; set; }
    /// <summary>
    /// 物流状态
    /// </summary>
    public int LogisticsStatusId { get; set; }
    /// <summary>
    /// 物流状态
    /// </summary>
    public string? LogisticsStatusText { get; set; }
    /// <summary>
    /// 物流说明
    /// </summary>
    public string? Description { get; set; }
    /// <summary>
    /// 合同状态
    /// </summary>
    public int ContractStatusId { get; set; }
    /// <summary>
    /// 显示文件标题
    /// </summary>
    public string? DocFileLabel { get; set; }
    /// <summary>
    /// 物流文件连接
    /// </summary>
    public string? DocFileUrl { get; set; }
    /// <summary>
    /// 物流文件列表
    /// </summary>
    public object? LogisticsFreightForwarderList { get; set; }
    /// <summary>
    /// 创建日期
    /// </summary>
    public DateTime CreatedTime { get; set; }

    /// <summary>
    /// 列表标头
    /// </summary>
    public IEnumerable<TableOptionsModel> HeaderData { get; set; }

    /// <summary>
    ///  物流集装箱列表
    /// </summary>
    public List<LogisticsContainerModel> LogisticsContainerList { get; set; }
}
