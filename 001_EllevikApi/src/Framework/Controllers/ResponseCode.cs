namespace Ellevik.Api.Framework.Controllers;

/// <summary>
/// 响应码（值即 HTTP 状态码）
/// </summary>
public enum ResponseCode
{
    /// <summary>
    /// 成功
    /// </summary>
    OK = 200,

    /// <summary>
    /// 错误请求（参数无效、数据不完整）
    /// </summary>
    BadRequest = 400,

    /// <summary>
    /// 未登录
    /// </summary>
    Unauthorized = 401,

    /// <summary>
    /// 无权限
    /// </summary>
    Forbidden = 403,

    /// <summary>
    /// 资源不存在
    /// </summary>
    NotFound = 404,

    /// <summary>
    /// 资源已存在
    /// </summary>
    Conflict = 409,

    /// <summary>
    /// 服务器内部错误
    /// </summary>
    InternalServerError = 500
}
