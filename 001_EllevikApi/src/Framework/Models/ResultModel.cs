namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 处理结果
/// </summary>
public partial class ResultModel
{
}

/// <summary>
/// 带数据的处理结果
/// </summary>
public partial class ResultModel<T> : ResultModel
{
    public ResultModel(T data)
    {
        Data = data;
    }

    /// <summary>
    /// 数据
    /// </summary>
    public T Data { get; }
}
