using System;

namespace Ellevik.Core.Domain.Purchases;

/// <summary>
/// 采购单
/// </summary>
public partial class Purchase : BaseEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 采购单号
    /// </summary>
    public string PurchaseNo { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 申请人标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 采购人标识
    /// </summary>
    public int PurchaseUserinfoId { get; set; }

    /// <summary>
    /// 产品分类标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 合同标识
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 订单标识
    /// </summary>
    public int OrderId { get; set; }

    /// <summary>
    /// 店铺标识
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// 采购状态标识
    /// </summary>
    public int PurchaseStatusId { get; set; }

    /// <summary>
    /// 采购状态
    /// </summary>
    public PurchaseStatus PurchaseStatus
    {
        get => (PurchaseStatus)PurchaseStatusId;
        set => PurchaseStatusId = (int)value;
    }

    /// <summary>
    /// 计划完成日期（UTC）
    /// </summary>
    public DateTime? PlannedCompletionDateUtc { get; set; }

    /// <summary>
    /// 完成日期（UTC）
    /// </summary>
    public DateTime? CompletionDateUtc { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
