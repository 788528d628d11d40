namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 某一语言的本地化模型
/// </summary>
public partial interface ILocalizedLocaleModel
{
    /// <summary>
    /// 语言Id
    /// </summary>
    int LanguageId { get; set; }

    /// <summary>
    /// 语言唯一编码
    /// </summary>
    string UniqueCode { get; set; }

    /// <summary>
    /// 国旗图片
    /// </summary>
    string FlagImage { get; set; }
}
