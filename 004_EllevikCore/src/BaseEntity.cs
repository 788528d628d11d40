namespace Ellevik.Core;

/// <summary>
/// 实体基类
/// </summary>
public abstract partial class BaseEntity
{
    /// <summary>
    /// 标识
    /// </summary>
    public int Id { get; set; }
}
