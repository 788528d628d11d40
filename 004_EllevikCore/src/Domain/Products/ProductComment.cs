namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品评论
/// </summary>
public partial class ProductComment : BaseEntity
{
    /// <summary>
    /// 评论内容
    /// </summary>
    public string CommentText { get; set; }

    /// <summary>
    /// 产品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 用户标识
    /// </summary>
    public int UserinfoId { get; set; }
}
