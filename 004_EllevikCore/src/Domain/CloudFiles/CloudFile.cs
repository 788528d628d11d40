using System;

namespace Ellevik.Core.Domain.CloudFiles;

/// <summary>
/// 云文件
/// </summary>
public partial class CloudFile : BaseEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 摘要
    /// </summary>
    public string ShortContent { get; set; }

    /// <summary>
    /// 全文
    /// </summary>
    public string AllContent { get; set; }

    /// <summary>
    /// 元标题
    /// </summary>
    public string MetaTitle { get; set; }

    /// <summary>
    /// 元关键词
    /// </summary>
    public string MetaKeywords { get; set; }

    /// <summary>
    /// 元描述
    /// </summary>
    public string MetaDescription { get; set; }

    /// <summary>
    /// 云文件分类标识
    /// </summary>
    public int CloudFileCategoryId { get; set; }

    /// <summary>
    /// 站点标识
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// 是否置顶
    /// </summary>
    public bool OnTop { get; set; }

    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }

    /// <summary>
    /// 修改时间（UTC）
    /// </summary>
    public DateTime ModifiedUtc { get; set; }

    /// <summary>
    /// 是否新文件
    /// </summary>
    public bool IsNew { get; set; }
}
