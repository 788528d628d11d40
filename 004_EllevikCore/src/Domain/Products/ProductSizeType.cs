using System.ComponentModel;

namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品规格类型
/// </summary>
public enum ProductSizeType
{
    /// <summary>
    /// 未设置
    /// </summary>
    [Description("未设置")]
    NoSetting = 0,

    /// <summary>
    /// 长宽高
    /// </summary>
    [Description("长宽高")]
    LengthWidthHeight = 1,

    /// <summary>
    /// 长宽
    /// </summary>
    [Description("长宽")]
    LengthWidth = 2,

    /// <summary>
    /// 容量
    /// </summary>
    [Description("容量")]
    Capacity = 3
}
