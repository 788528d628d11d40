using System.Text.Json.Serialization;

namespace Ellevik.Api.Models.CloudFiles;

/// <summary>
/// 雲端文件分類樹狀結構模型
/// </summary>
public record CloudFileCategoryTreeListModel
{
    /// <summary>
    /// 雲端文件分類 GUID
    /// </summary>
    [JsonPropertyName("cloudFileCategoryGuid")]
    public string? CloudFileCategoryGuid { get; set; }

    /// <summary>
    /// 雲端文件分類名稱
    /// </summary>
    [JsonPropertyName("cloudFileCategoryName")]
    public string? CloudFileCategoryName { get; set; }

    /// <summary>
    /// 語系名稱
    /// </summary>
    [JsonPropertyName("languageName")]
    public string? LanguageName { get; set; }

    /// <summary>
    /// 子分類
    /// </summary>
    [JsonPropertyName("children")]
    public IEnumerable<CloudFileCategoryTreeListModel>? Children { get; set; }
}
