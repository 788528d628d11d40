using System;

namespace Ellevik.Core.Domain.PM;

/// <summary>
/// 生产任务
/// </summary>
public partial class Production : BaseEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 合同标识
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 订单标识
    /// </summary>
    public int OrderId { get; set; }

    /// <summary>
    /// 生产类型标识
    /// </summary>
    public int ProductionTypeId { get; set; }

    /// <summary>
    /// 产品分类标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 店铺标识
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// 生产状态标识
    /// </summary>
    public int ProductionStatusId { get; set; }

    /// <summary>
    /// 生产状态
    /// </summary>
    public ProductionStatus ProductionStatus
    {
        get => (ProductionStatus)ProductionStatusId;
        set => ProductionStatusId = (int)value;
    }

    /// <summary>
    /// 备注
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 是否已导出
    /// </summary>
    public bool Exported { get; set; }

    /// <summary>
    /// 计划完成时间（UTC）
    /// </summary>
    public DateTime? PlannedCompletionUtcTime { get; set; }

    /// <summary>
    /// 完成时间（UTC）
    /// </summary>
    public DateTime? CompletionUtcTime { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
