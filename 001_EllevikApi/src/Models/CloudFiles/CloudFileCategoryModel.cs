using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Ellevik.Api.Models.CloudFiles;

/// <summary>
/// 雲端文件分類
/// </summary>
public record CloudFileCategoryModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 分類名稱
    /// </summary>
    [JsonPropertyName("cloudFileCategoryName")]
    public string? CloudFileCategoryName { get; set; }

    /// <summary>
    /// 父分類ID
    /// </summary>
    [JsonPropertyName("parentCloudFileCategoryId")]
    public int ParentCloudFileCategoryId { get; set; }

    /// <summary>
    /// 發佈狀態
    /// </summary>
    [JsonPropertyName("published")]
    public bool Published { get; set; }

    /// <summary>
    /// SEO名
    /// </summary>
    [JsonPropertyName("seName")]
    public string? SeName { get; set; }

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
    /// 選擇的父分類
    /// </summary>
    [JsonPropertyName("selectParentCloudFileCategory")]
    [DisplayFormat(ConvertEmptyStringToNull = false)]
    public string[]? SelectParentCloudFileCategory { get; set; }

    /// <summary>
    /// 父分類清單
    /// </summary>
    [JsonPropertyName("parentCloudFileCategoryList")]
    public IEnumerable<CascaderListModel>? ParentCloudFileCategoryList { get; set; }
}
