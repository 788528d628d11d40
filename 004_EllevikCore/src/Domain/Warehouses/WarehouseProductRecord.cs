using System;

namespace Ellevik.Core.Domain.Warehouses;

/// <summary>
/// 仓库商品流水
/// </summary>
public partial class WarehouseProductRecord : BaseEntity
{
    /// <summary>
    /// 仓库商品标识
    /// </summary>
    public int WarehouseProductId { get; set; }

    /// <summary>
    /// 操作人标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 批次号
    /// </summary>
    public string BatchNumber { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public decimal Quantity { get; set; }

    /// <summary>
    /// 是否入库
    /// </summary>
    public bool IsStockIn { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 操作类型标识
    /// </summary>
    public int WarehouseOperationTypeId { get; set; }

    /// <summary>
    /// 操作类型
    /// </summary>
    public WarehouseOperationType WarehouseOperationType
    {
        get => (WarehouseOperationType)WarehouseOperationTypeId;
        set => WarehouseOperationTypeId = (int)value;
    }

    /// <summary>
    /// 订单标识
    /// </summary>
    public int OrderId { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
