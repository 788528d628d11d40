using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 客户属性
/// </summary>
public partial class CustomerAttribute : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 属性键
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 控件类型标识
    /// </summary>
    public int AttributeControlTypeId { get; set; }

    /// <summary>
    /// 控件类型
    /// </summary>
    public AttributeControlType AttributeControlType
    {
        get => (AttributeControlType)AttributeControlTypeId;
        set => AttributeControlTypeId = (int)value;
    }

    /// <summary>
    /// 是否必填
    /// </summary>
    public bool IsRequired { get; set; }

    /// <summary>
    /// 是否列表显示
    /// </summary>
    public bool ListDisplay { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
