namespace Ellevik.Core.Domain.Localization;

/// <summary>语言</summary>
public partial class Language : BaseEntity
{
    /// <summary>语言名称</summary>
    public string LanguageName { get; set; }

    /// <summary>语言文化，如 zh-CN</summary>
    public string LanguageCulture { get; set; }

    /// <summary>唯一代码（两字母），如 zh</summary>
    public string UniqueCode { get; set; }

    /// <summary>国旗图片文件名</summary>
    public string FlagImageFileName { get; set; }

    /// <summary>是否从右向左书写</summary>
    public bool Rtl { get; set; }

    /// <summary>是否启用</summary>
    public bool Active { get; set; }

    /// <summary>显示顺序</summary>
    public int DisplayOrder { get; set; }
}
