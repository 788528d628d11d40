using System.Collections.Generic;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Areas.Site.Models;

/// <summary>
/// 产品模型信息
/// </summary>
public record ProductModel : BaseEllevikModel
{
    /// <summary>
    /// 名称
    /// </summary>
    public string ProductCategoryName { get; set; }

    /// <summary>
    /// 编号
    /// </summary>
    public string ProductNo { get; set; }

    /// <summary>
    /// 标题
    /// </summary>
    public string ProductName { get; set; }

    /// <summary>
    /// 产品短标题
    /// </summary>
    public string ShortContent { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 喜欢量
    /// </summary>
    public int LikeCount { get; set; }

    /// <summary>
    /// 收藏量
    /// </summary>
    public int FavoriteCount { get; set; }

    /// <summary>
    /// 置顶标志
    /// </summary>
    public bool IsPinned { get; set; }

    /// <summary>
    /// Seo标题 
    /// </summary>
    public string MetaTitle { get; set; }

    /// <summary>
    /// Seo关键字
    /// </summary>
    public string MetaKeywords { get; set; }

    /// <summary>
    /// Seo描述
    /// </summary>
    public string MetaDescription { get; set; }

    /// <summary>
    /// 添加产品时间
    /// </summary>
    public DateTime CreatedTime { get; set; }

    /// <summary>
    /// 产品图片
    /// </summary>
    public IList<PictureItemModel> Pictures { get; set; }
}
