/*
 * Same login check as AuthorizeAttribute, under a separate attribute type.
 */
namespace Ellevik.Api.Framework.Mvc.Filters;

/// <summary>
/// 前台登录验证
/// </summary>
public partial class AuthorizeSiteAttribute : AuthorizeAttribute
{
    public AuthorizeSiteAttribute(bool ignore) : base(ignore)
    {
    }
}
