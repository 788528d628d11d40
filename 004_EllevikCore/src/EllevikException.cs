using System;

namespace Ellevik.Core;

/// <summary>
/// 系统异常
/// </summary>
public partial class EllevikException : Exception
{
    /// <summary>
    /// 以错误信息构造
    /// </summary>
    public EllevikException(string message) : base(message)
    {
    }

    /// <summary>
    /// 以错误信息与内部异常构造
    /// </summary>
    public EllevikException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
