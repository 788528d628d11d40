namespace Ellevik.Core.Domain.Warehouses;

/// <summary>
/// 仓库
/// </summary>
public partial class Warehouse : BaseEntity
{
    /// <summary>
    /// 仓库编号
    /// </summary>
    public string WarehouseNo { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    public string WarehouseName { get; set; }

    /// <summary>
    /// 地址
    /// </summary>
    public string Address { get; set; }
}
