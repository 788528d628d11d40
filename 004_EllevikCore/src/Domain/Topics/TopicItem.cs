using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Topics;

/// <summary>专题条目</summary>
public partial class TopicItem : BaseEntity, ILocalizedEntity
{
    /// <summary>专题Id</summary>
    public int TopicId { get; set; }

    /// <summary>标题</summary>
    public string Title { get; set; }

    /// <summary>副标题</summary>
    public string Subtitle { get; set; }

    /// <summary>描述</summary>
    public string Description { get; set; }

    /// <summary>图标名称</summary>
    public string IconName { get; set; }

    /// <summary>目标网址</summary>
    public string TargetUrl { get; set; }

    /// <summary>图片Id</summary>
    public int PictureId { get; set; }

    /// <summary>显示顺序</summary>
    public int DisplayOrder { get; set; }
}
