using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Ad;

/// <summary>
/// أنواع الإعلانات
/// </summary>
public record AdvertisingTypeModel : BaseEllevikEntityModel
{
    /// <summary>
    /// نوع الإعلان
    /// </summary>
    public string? AdvertisingTypeName { get; set; }
    
    /// <summary>
    /// عرض الصورة
    /// </summary>
    public int PictureWidth { get; set; }
    
    /// <summary>
    /// ارتفاع الصورة
    /// </summary>
    public int PictureHeight { get; set; }
    
    /// <summary>
    /// الرابط المختصر Slug
    /// </summary>
    public string? Slug { get; set; }
}
