using System;

namespace Ellevik.Core.Domain.NewsCenter;

/// <summary>新闻评论</summary>
public partial class NewsComment : BaseEntity
{
    /// <summary>新闻Id</summary>
    public int NewsId { get; set; }

    /// <summary>用户Id</summary>
    public int UserinfoId { get; set; }

    /// <summary>评论内容</summary>
    public string CommentText { get; set; }

    /// <summary>是否已审核</summary>
    public bool Approved { get; set; }

    /// <summary>创建时间（UTC）</summary>
    public DateTime CreatedUtc { get; set; }
}
