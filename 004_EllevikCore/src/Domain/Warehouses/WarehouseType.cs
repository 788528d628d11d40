namespace Ellevik.Core.Domain.Warehouses;

/// <summary>
/// 仓库类型
/// </summary>
public enum WarehouseType
{
    /// <summary>
    /// 仓库
    /// </summary>
    Warehouse = 1,

    /// <summary>
    /// 待包装（配用）
    /// </summary>
    RepairToPackaging = 2
}
