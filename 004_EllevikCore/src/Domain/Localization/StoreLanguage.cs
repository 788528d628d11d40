namespace Ellevik.Core.Domain.Localization;

/// <summary>站点语言映射</summary>
public partial class StoreLanguage : BaseEntity
{
    /// <summary>站点Id</summary>
    public int StoreId { get; set; }

    /// <summary>语言Id</summary>
    public int LanguageId { get; set; }

    /// <summary>显示顺序</summary>
    public int DisplayOrder { get; set; }
}
