namespace Ellevik.Api.Models.NewsCenter;

/// <summary>
/// One category tree node; Children holds the same type, so nesting depth follows the data.
/// </summary>
public record NewsCategoryTreeListModel
{
    /// <summary>
    /// 分类Id
    /// </summary>
    public string Id { get; set; }
    /// <summary>
    /// 分类名称
    /// </summary>
    public string NewsCategoryName { get; set; }
    /// <summary>
    /// Whether published(是否发布)
    /// </summary>
    public bool Published { get; set; }
    /// <summary>
    /// 子集
    /// </summary>
    public IEnumerable<NewsCategoryTreeListModel> Children { get; set; }
}
