using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Configuration;

/// <summary>
/// 获取语言下拉列表选项列表
/// </summary>
public record AttributeLocalizedModel:ILocalizedLocaleModel
{
    /// <summary>
    /// 语言ID
    /// </summary>
    public int LanguageId { get; set; }
    
    /// <summary>
    /// 语言编码
    /// </summary>
    public string UniqueCode { get; set; }
    
    /// <summary>
    /// 图片
    /// </summary>
    public string FlagImage { get; set; }
    
    /// <summary>
    /// 语言名称
    /// </summary>
    public string Name { get; set; }
}
