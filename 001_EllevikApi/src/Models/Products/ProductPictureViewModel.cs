using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

/// <summary>
/// 产品图片信息
/// </summary>
public record ProductPictureViewModel
{
    /// <summary>
    /// Id 
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 标题
    /// </summary>
    public string TitleAttribute { get; set; }

    /// <summary>
    /// 产品图片路径
    /// </summary>
    public string PictureUrl { get; set; }

}
