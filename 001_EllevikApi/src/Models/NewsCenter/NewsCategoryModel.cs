using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.NewsCenter;

/// <summary>
/// 新闻分类
/// </summary>
public record NewsCategoryModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 分类名称
    /// </summary>
    public string NewsCategoryName { get; set; }
    /// <summary>
    /// 顶级父级分类Id
    /// </summary>
    public int ParentNewsCategoryId { get; set; }
    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }
    /// <summary>
    /// Se名称
    /// </summary>
    public string SeName { get; set; }
    /// <summary>
    /// 元标题
    /// </summary>
    public string MetaTitle { get; set; }
    /// <summary>
    /// 关键字
    /// </summary>
    public string MetaKeywords { get; set; }
    /// <summary>
    /// 描述
    /// </summary>
    public string MetaDescription { get; set; }

    /// <summary>
    /// 编辑的时候绑定多语言
    /// </summary>
    public IEnumerable<NewsCategoryLocalizedModel> Locales { get; set; }

    /// <summary>
    /// 选择 ParentNewsCategoryId 对应的ID
    /// </summary>
    public string[] SelectParentNewsCategory { get; set; }

    /// <summary>
    /// 上级集合
    /// </summary>
    public IEnumerable<CascaderListModel> ParentNewsCategoryList { get; set; }
}
