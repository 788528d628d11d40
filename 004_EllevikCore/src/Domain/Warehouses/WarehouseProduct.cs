using System;

namespace Ellevik.Core.Domain.Warehouses;

/// <summary>
/// 仓库商品（库存）
/// </summary>
public partial class WarehouseProduct : BaseEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 仓库标识
    /// </summary>
    public int WarehouseId { get; set; }

    /// <summary>
    /// 仓库类型标识
    /// </summary>
    public int WarehouseTypeId { get; set; }

    /// <summary>
    /// 商品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 产品分类标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public decimal Quantity { get; set; }

    /// <summary>
    /// 修改时间（UTC）
    /// </summary>
    public DateTime ModifiedUtc { get; set; }
}
