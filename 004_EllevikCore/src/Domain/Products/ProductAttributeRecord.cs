using System;

namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品属性记录
/// </summary>
public partial class ProductAttributeRecord : BaseEntity
{
    /// <summary>
    /// 属性键
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 属性值
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// 产品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 类别属性标识
    /// </summary>
    public int ProductAttributeId { get; set; }

    /// <summary>
    /// 类别属性值标识
    /// </summary>
    public int ProductCategoryAttributeValueId { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    public DateTime ModifiedUtc { get; set; }
}
