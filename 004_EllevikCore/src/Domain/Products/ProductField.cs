namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品字段
/// </summary>
public partial class ProductField
{
    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 值
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// 字段类型（text、boole、image）
    /// </summary>
    public string FieldType { get; set; }
}
