namespace Ellevik.Core.Domain.Seo;

/// <summary>
/// 支持 URL 别名的实体
/// </summary>
public partial interface ISlugSupported
{
}
