using System.ComponentModel;

namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 库存分类
/// </summary>
public enum StockClassificationStatus
{
    /// <summary>
    /// 成品
    /// </summary>
    [Description("成品")]
    Finished = 1,

    /// <summary>
    /// 采购件
    /// </summary>
    [Description("采购件")]
    Purchase = 2,

    /// <summary>
    /// 配置件
    /// </summary>
    [Description("配置件")]
    ConfigItem = 3
}
