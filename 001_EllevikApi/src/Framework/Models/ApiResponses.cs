namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 接口返回数据
/// </summary>
public partial class ApiResponses<T>
{
    public ApiResponses(T data)
    {
        Data = data;
    }

    /// <summary>
    /// 数据
    /// </summary>
    public T Data { get; }
}
