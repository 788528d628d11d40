using System;

namespace Ellevik.Core.Domain.Reports;

/// <summary>应收款统计</summary>
public partial class ReceivableStat : BaseEntity
{
    /// <summary>站点Id</summary>
    public int StoreId { get; set; }

    /// <summary>年</summary>
    public int Year { get; set; }

    /// <summary>月</summary>
    public int Month { get; set; }

    /// <summary>业务员Id</summary>
    public int SalesId { get; set; }

    /// <summary>合同总金额</summary>
    public decimal ContractTotalMoney { get; set; }

    /// <summary>已收金额</summary>
    public decimal ReceivedAmount { get; set; }

    /// <summary>已发货数量</summary>
    public int ShippedQuantity { get; set; }

    /// <summary>总成本</summary>
    public decimal TotalCost { get; set; }

    /// <summary>未使用金额</summary>
    public decimal UnusedAmount { get; set; }

    /// <summary>未认领金额</summary>
    public decimal UnclaimedAmount { get; set; }

    /// <summary>未分配金额</summary>
    public decimal UnAllotmentAmount { get; set; }

    /// <summary>未提交金额</summary>
    public decimal UncommittedAmount { get; set; }

    /// <summary>已发货合同总金额</summary>
    public decimal ShippedContractTotalMoney { get; set; }

    /// <summary>已发货已收金额</summary>
    public decimal ShippedReceivedAmount { get; set; }

    /// <summary>定金金额</summary>
    public decimal DepositAmount { get; set; }

    /// <summary>应收金额</summary>
    public decimal ReceivableAmount { get; set; }

    /// <summary>是否可编辑</summary>
    public bool Editable { get; set; }

    /// <summary>最后修改时间（UTC）</summary>
    public DateTime LastModifiedUtc { get; set; }

    /// <summary>创建时间（UTC）</summary>
    public DateTime CreatedUtc { get; set; }
}
