/*
 * Lowercases route values with the invariant culture when URLs are generated; a null value yields
 * null.
 */
using Microsoft.AspNetCore.Routing;

namespace Ellevik.Api.Framework.Mvc.Routing;

/// <summary>
/// 语言路由参数转换：生成地址时语言代码用小写
/// </summary>
public partial class LanguageParameterTransformer : IOutboundParameterTransformer
{
    public string TransformOutbound(object value)
    {
        return value?.ToString()?.ToLowerInvariant();
    }
}
