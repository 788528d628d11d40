namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 实体模型基类
/// </summary>
public partial record BaseEllevikEntityModel : BaseEllevikModel
{
    /// <summary>
    /// 实体Id
    /// </summary>
    public int Id { get; set; }
}
