using System;

namespace Ellevik.Core.Domain.CloudFiles;

/// <summary>
/// 云文件分类
/// </summary>
public partial class CloudFileCategory : BaseEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 分类名称
    /// </summary>
    public string CloudFileCategoryName { get; set; }

    /// <summary>
    /// 父分类标识（0 为顶级）
    /// </summary>
    public int ParentCloudFileCategoryId { get; set; }

    /// <summary>
    /// 站点标识
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// 语言标识
    /// </summary>
    public int LanguageId { get; set; }

    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }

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
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }

    /// <summary>
    /// 是否已删除
    /// </summary>
    public bool Deleted { get; set; }
}
