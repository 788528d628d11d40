namespace Ellevik.Core.Domain.Localization;

/// <summary>语言资源</summary>
public partial class LocaleStringResource : BaseEntity
{
    /// <summary>语言Id</summary>
    public int LanguageId { get; set; }

    /// <summary>资源名称</summary>
    public string ResourceName { get; set; }

    /// <summary>资源值</summary>
    public string ResourceValue { get; set; }
}
