using System;

namespace Ellevik.Core.Domain.Common;

/// <summary>
/// 通用属性记录
/// </summary>
public partial class GenericAttributeRecord : BaseEntity
{
    /// <summary>
    /// 实体标识
    /// </summary>
    public int EntityId { get; set; }

    /// <summary>
    /// 键组（实体类型名）
    /// </summary>
    public string KeyGroup { get; set; }

    /// <summary>
    /// 键
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 值
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// 属性值标识（0 为自由文本）
    /// </summary>
    public int AttributeValueId { get; set; }

    /// <summary>
    /// 站点标识
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// 修改时间（UTC）
    /// </summary>
    public DateTime ModifiedUtc { get; set; }
}
