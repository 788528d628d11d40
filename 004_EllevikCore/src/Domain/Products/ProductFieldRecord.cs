namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品字段记录
/// </summary>
public partial class ProductFieldRecord : BaseEntity
{
    /// <summary>
    /// 字段键
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 值
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 产品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 语言标识
    /// </summary>
    public int LanguageId { get; set; }
}
