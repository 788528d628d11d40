namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 详情页字段
/// </summary>
public partial class PageDetailModel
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
    /// 字段类型（text、money 等）
    /// </summary>
    public string FieldType { get; set; }

    /// <summary>
    /// 关联对象Gid
    /// </summary>
    public string TargetGid { get; set; }
}
