using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Text.Json.Serialization;

namespace Ellevik.Api.Models.CloudFiles;

/// <summary>
/// 雲端文件列表篩選模型
/// </summary>
public record CloudFileFilterModel : BaseSourceModel, ILanguageSupportedModel
{
    /// <summary>
    /// 語系代碼
    /// </summary>
    [JsonPropertyName("lang")]
    public string? Lang { get; set; }

    /// <summary>
    /// 文件分類 GUID
    /// </summary>
    [JsonPropertyName("cloudFileCategoryGuid")]
    public string? CloudFileCategoryGuid { get; set; }

    /// <summary>
    /// 搜尋文字
    /// </summary>
    [JsonPropertyName("searchText")]
    public string? SearchText { get; set; }

    /// <summary>
    /// 語系清單
    /// </summary>
    [JsonPropertyName("languageList")]
    public IEnumerable<SelectListItem>? LanguageList { get; set; }

    /// <summary>
    /// 文件分類清單
    /// </summary>
    [JsonPropertyName("cloudFileCategoryList")]
    public IEnumerable<CascaderListModel>? CloudFileCategoryList { get; set; }
}
