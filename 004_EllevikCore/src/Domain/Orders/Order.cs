using System;

namespace Ellevik.Core.Domain.Orders;

/// <summary>
/// 订单
/// </summary>
public partial class Order : BaseEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 订单编号
    /// </summary>
    public string OrderNo { get; set; }

    /// <summary>
    /// 合同标识
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 产品分类标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 订单总金额
    /// </summary>
    public decimal OrderTotalMoney { get; set; }

    /// <summary>
    /// 订单总成本
    /// </summary>
    public decimal OrderTotalCostMoney { get; set; }

    /// <summary>
    /// 订单总毛重
    /// </summary>
    public decimal OrderTotalWeight { get; set; }

    /// <summary>
    /// 订单总净重
    /// </summary>
    public decimal OrderTotalNetWeight { get; set; }

    /// <summary>
    /// 成本占比
    /// </summary>
    public decimal Per { get; set; }

    /// <summary>
    /// 成本币种标识
    /// </summary>
    public int CostCurrencyId { get; set; }

    /// <summary>
    /// 成本币种汇率
    /// </summary>
    public decimal CostCurrencyRate { get; set; }

    /// <summary>
    /// 订单状态标识
    /// </summary>
    public int OrderStatusId { get; set; }

    /// <summary>
    /// 订单状态
    /// </summary>
    public OrderStatus OrderStatus
    {
        get => (OrderStatus)OrderStatusId;
        set => OrderStatusId = (int)value;
    }

    /// <summary>
    /// 是否自产
    /// </summary>
    public bool SelfProduced { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 计划完成时间（UTC）
    /// </summary>
    public DateTime PlannedCompletionDateUtc { get; set; }

    /// <summary>
    /// 跟单预计完成时间（UTC）
    /// </summary>
    public DateTime? SupervisorPlannedCompletionDateUtc { get; set; }

    /// <summary>
    /// 完成时间（UTC）
    /// </summary>
    public DateTime? CompletionDateUtc { get; set; }

    /// <summary>
    /// 修改时间（UTC）
    /// </summary>
    public DateTime ModifiedUtc { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
