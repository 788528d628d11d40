using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品类别属性值
/// </summary>
public partial class ProductCategoryAttributeValue : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 类别属性标识
    /// </summary>
    public int ProductAttributeId { get; set; }

    /// <summary>
    /// 是否预选
    /// </summary>
    public bool IsPreSelected { get; set; }

    /// <summary>
    /// 图片标识
    /// </summary>
    public int PictureId { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
