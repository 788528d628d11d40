using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Ellevik.Api.Models.CloudFiles;

/// <summary>
/// 雲端文件模型
/// </summary>
public record CloudFileModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 表單欄位
    /// </summary>
    public CloudFileModel()
    {
        // Starts every document with an empty attachment list, so code can enumerate or add file
        // GUIDs without a null check. When a JSON payload leaves out "docFileGuids",
        // System.Text.Json keeps this empty list. An explicit null in the payload still replaces
        // it, because the declared non-nullable type is not enforced during deserialization.
        this.DocFileGuids = new List<string>();
    }

    /// <summary>
    /// 名稱
    /// </summary>
    [JsonPropertyName("title")]
    public string? Title { get; set; }

    /// <summary>
    /// 簡短內文
    /// </summary>
    [JsonPropertyName("shortContent")]
    public string? ShortContent { get; set; }

    /// <summary>
    /// 全文內容
    /// </summary>
    [JsonPropertyName("allContent")]
    public string? AllContent { get; set; }

    /// <summary>
    /// 雲端文件 GUIDs
    /// </summary>
    [JsonPropertyName("docFileGuids")]
    public IList<string> DocFileGuids { get; set; }

    /// <summary>
    /// SEO標題
    /// </summary>
    [JsonPropertyName("metaTitle")]
    public string? MetaTitle { get; set; }

    /// <summary>
    /// SEO關鍵字欄位
    /// </summary>
    [JsonPropertyName("metaKeywords")]
    public string? MetaKeywords { get; set; }

    /// <summary>
    /// SEO內容敘述
    /// </summary>
    [JsonPropertyName("metaDescription")]
    public string? MetaDescription { get; set; }

    /// <summary>
    /// 置頂
    /// </summary>
    [JsonPropertyName("onTop")]
    public bool OnTop { get; set; } = false;

    /// <summary>
    /// 發佈狀態
    /// </summary>
    [JsonPropertyName("published")]
    public bool Published { get; set; }

    /// <summary>
    /// 選擇的語系
    /// </summary>
    [JsonPropertyName("selectLanguage")]
    [DisplayFormat(ConvertEmptyStringToNull = false)]
    public SelectListItem? SelectLanguage { get; set; }

    /// <summary>
    /// 語系清單
    /// </summary>
    [JsonPropertyName("languageList")]
    public IEnumerable<SelectListItem>? LanguageList { get; set; }

    /// <summary>
    /// 選擇的雲端文件分類
    /// </summary>
    [JsonPropertyName("selectCloudFileCategory")]
    [DisplayFormat(ConvertEmptyStringToNull = false)]
    public string[]? SelectCloudFileCategory { get; set; }

    /// <summary>
    /// 文件分類清單
    /// </summary>
    [JsonPropertyName("cloudFileCategoryList")]
    public IEnumerable<CascaderListModel>? CloudFileCategoryList { get; set; }
}
