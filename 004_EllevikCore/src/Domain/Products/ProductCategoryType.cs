namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品类别（值为产品类别标识）
/// </summary>
public enum ProductCategoryType
{
    /// <summary>
    /// 数据交换器
    /// </summary>
    DataExchanger = 6,

    /// <summary>
    /// 冷饮
    /// </summary>
    ColdDrink = 7
}
