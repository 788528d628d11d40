using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Ad;

/// <summary>
/// أنواع الإعلانات
/// </summary>
public record AdvertisingTypeListModel : BaseEllevikEntityModel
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
}
