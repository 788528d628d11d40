namespace Ellevik.Api.Framework.Controllers;

/// <summary>
/// 响应结果
/// </summary>
public partial class ResponseResult<T>
{
    public ResponseResult(T data)
    {
        Data = data;
    }

    /// <summary>
    /// 数据
    /// </summary>
    public T Data { get; }
}

/// <summary>
/// 响应结果（数据与消息）
/// </summary>
public partial class ResponseResult<T1, T2>
{
    public ResponseResult(T1 data, T2 msg)
    {
        Data = data;
        Msg = msg;
    }

    /// <summary>
    /// 数据
    /// </summary>
    public T1 Data { get; }

    /// <summary>
    /// 消息
    /// </summary>
    public T2 Msg { get; }
}
