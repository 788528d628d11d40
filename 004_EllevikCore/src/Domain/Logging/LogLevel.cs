namespace Ellevik.Core.Domain.Logging;

/// <summary>日志级别</summary>
public enum LogLevel
{
    /// <summary>错误</summary>
    Error = 40
}
