namespace Ellevik.Api.Framework.Mvc.Routing;

/// <summary>
/// 路由默认值
/// </summary>
public static partial class EllevikPathRouteDefaults
{
    /// <summary>
    /// 语言路由参数名
    /// </summary>
    public static string LanguageRouteValue => "language";

    /// <summary>
    /// 语言参数转换器在路由约束表中的名称
    /// </summary>
    public static string LanguageParameterTransformer => "lang";
}
