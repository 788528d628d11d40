using System;

namespace Ellevik.Core.Domain.Shipments;

/// <summary>
/// 物流（发货单）
/// </summary>
public partial class Logistics : BaseEntity
{
    /// <summary>
    /// 唯一标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 物流单号
    /// </summary>
    public string LogisticsNo { get; set; }

    /// <summary>
    /// 物流公司
    /// </summary>
    public string LogisticsCompany { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 合同
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 币种
    /// </summary>
    public int CurrencyId { get; set; }

    /// <summary>
    /// 交货方式
    /// </summary>
    public int DeliveryTypeId { get; set; }

    /// <summary>
    /// 运输方式
    /// </summary>
    public string TransportType { get; set; }

    /// <summary>
    /// 预计发货日
    /// </summary>
    public DateTime? OrderShipDate { get; set; }

    /// <summary>
    /// 应收运费
    /// </summary>
    public decimal ReceivableFreight { get; set; }

    /// <summary>
    /// 装货地
    /// </summary>
    public string PlaceOfDispatch { get; set; }

    /// <summary>
    /// 目的地
    /// </summary>
    public string Destination { get; set; }

    /// <summary>
    /// 目的港
    /// </summary>
    public string PortOfDestination { get; set; }

    /// <summary>
    /// 预估运费
    /// </summary>
    public decimal EstimatedFreight { get; set; }

    /// <summary>
    /// 预估保费
    /// </summary>
    public decimal EstimatedPremium { get; set; }

    /// <summary>
    /// 国内运输费用币种
    /// </summary>
    public int CurrencyIdOfInland { get; set; }

    /// <summary>
    /// 预估内陆运费
    /// </summary>
    public decimal EstimatedInland { get; set; }

    /// <summary>
    /// 运输天数
    /// </summary>
    public int ShippingDays { get; set; }

    /// <summary>
    /// 附件
    /// </summary>
    public int DocFileId { get; set; }

    /// <summary>
    /// 物流说明
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 是否分批
    /// </summary>
    public bool IsSplitShipment { get; set; }

    /// <summary>
    /// 是否拼箱装柜计划
    /// </summary>
    public bool IsContainerLoadPlan { get; set; }

    /// <summary>
    /// 预计装柜日期
    /// </summary>
    public DateTime? ExpectedLoadingDate { get; set; }

    /// <summary>
    /// 装柜日期
    /// </summary>
    public DateTime? LoadingDate { get; set; }

    /// <summary>
    /// 开船日期
    /// </summary>
    public DateTime? ShippingDate { get; set; }

    /// <summary>
    /// 物流状态Id
    /// </summary>
    public int LogisticsStatusId { get; set; }

    /// <summary>
    /// 物流状态
    /// </summary>
    public LogisticsStatus LogisticsStatus { get => (LogisticsStatus)LogisticsStatusId; set => LogisticsStatusId = (int)value; }

    /// <summary>
    /// 结算状态Id
    /// </summary>
    public int LogisticsClearingStatusId { get; set; }

    /// <summary>
    /// 结算状态
    /// </summary>
    public LogisticsClearingStatus LogisticsClearingStatus { get => (LogisticsClearingStatus)LogisticsClearingStatusId; set => LogisticsClearingStatusId = (int)value; }

    /// <summary>
    /// 站点
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// 业务员
    /// </summary>
    public int UserId { get; set; }

    /// <summary>
    /// 客户订单号
    /// </summary>
    public string CustomerOrderNo { get; set; }

    /// <summary>
    /// 出运商品总金额（人民币）
    /// </summary>
    public decimal CABProductTotalMoney { get; set; }

    /// <summary>
    /// 人民币汇率
    /// </summary>
    public decimal ExchangeRateRMB { get; set; }

    /// <summary>
    /// 开船时间
    /// </summary>
    public DateTime? SailTime { get; set; }

    /// <summary>
    /// 会签状态
    /// </summary>
    public int CosignStatus { get; set; }

    /// <summary>
    /// 是否作废
    /// </summary>
    public bool IsVoid { get; set; }

    /// <summary>
    /// 是否删除
    /// </summary>
    public bool Deleted { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedUtc { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    public DateTime ModifiedUtc { get; set; }
}
