namespace Ellevik.Api.Areas.Site.Models;

/// <summary>
/// 主题明细模型
/// </summary>
public record TopicItemModel
{
    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 小标题
    /// </summary>
    public string Subtitle { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 图标名称
    /// </summary>
    public string IconName { get; set; }

    /// <summary>
    /// 链接
    /// </summary>
    public string TargetUrl { get; set; }

    /// <summary>
    /// 图片链接
    /// </summary>
    public string PictureUrl { get; set; }
}
