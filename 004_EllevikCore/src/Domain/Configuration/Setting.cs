namespace Ellevik.Core.Domain.Configuration;

/// <summary>
/// 设置项
/// </summary>
public partial class Setting : BaseEntity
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
    /// 站点标识（0 为共享）
    /// </summary>
    public int StoreId { get; set; }
}
