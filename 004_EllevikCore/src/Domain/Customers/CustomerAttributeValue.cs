using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 客户属性值
/// </summary>
public partial class CustomerAttributeValue : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 客户属性标识
    /// </summary>
    public int AttributeId { get; set; }

    /// <summary>
    /// 是否预选
    /// </summary>
    public bool IsPreSelected { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
