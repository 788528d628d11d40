namespace Ellevik.Core.Domain.Warehouses;

/// <summary>
/// 仓库操作类型
/// </summary>
public enum WarehouseOperationType
{
    /// <summary>
    /// 入库
    /// </summary>
    InStock = 1,

    /// <summary>
    /// 生产出库
    /// </summary>
    OutProduction = 2,

    /// <summary>
    /// 配用
    /// </summary>
    AllocateRepair = 3
}
