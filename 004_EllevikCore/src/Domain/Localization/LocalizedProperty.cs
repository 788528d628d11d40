namespace Ellevik.Core.Domain.Localization;

/// <summary>本地化属性</summary>
public partial class LocalizedProperty : BaseEntity
{
    /// <summary>实体Id</summary>
    public int EntityId { get; set; }

    /// <summary>语言Id</summary>
    public int LanguageId { get; set; }

    /// <summary>键组（实体类型名）</summary>
    public string LocaleKeyGroup { get; set; }

    /// <summary>键（属性名）</summary>
    public string LocaleKey { get; set; }

    /// <summary>本地化值</summary>
    public string LocaleValue { get; set; }
}
