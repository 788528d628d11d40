using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Ad;

/// <summary>
/// الإعلانات 
/// </summary>
public record AdvertisingModel : BaseEllevikModel
{
    /// <summary>
    /// Optional string key, separate from the inherited base fields. Files holds uploads bound from
    /// form data, and LanguageList and AdvertisingTypeList only feed dropdowns for the Lang and
    /// AdvertisingTypeId choices.
    /// </summary>
    public string? Gid { get; set; }
    
    /// <summary>
    /// عنوان الإعلان
    /// </summary>
    public string? Title { get; set; }
    
    /// <summary>
    /// كود اللغة
    /// </summary>
    public string? Lang { get; set; }
    
    /// <summary>
    /// معرف نوع الإعلان
    /// </summary>
    public int AdvertisingTypeId { get; set; }
    
    /// <summary>
    /// رابط الموقع الهدف
    /// </summary>
    public string? TargetUrl { get; set; }
    
    /// <summary>
    /// وصف الإعلان
    /// </summary>
    public string? Description { get; set; }
    
    /// <summary>
    /// منشور أو لا
    /// </summary>
    public bool Published { get; set; }
    
    /// <summary>
    /// الصور والملحقات
    /// </summary>
    public List<IFormFile>? Files { get; set; }
    
    /// <summary>
    /// اللغات
    /// </summary>
    public IEnumerable<SelectListItem>? LanguageList { get; set; }
    
    /// <summary>
    /// أنواع الإعلانات
    /// </summary>
    public IEnumerable<SelectListItem>? AdvertisingTypeList { get; set; }
}
