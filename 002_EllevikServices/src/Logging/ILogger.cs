using System;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Logging;

namespace Ellevik.Services.Logging;

/// <summary>
/// 系统日志
/// </summary>
public partial interface ILogger
{
    /// <summary>
    /// 记录错误
    /// </summary>
    Task ErrorAsync(string message, Exception exception = null, Userinfo userinfo = null);

    /// <summary>
    /// 记录错误（同步）
    /// </summary>
    void Error(string message, Exception exception = null, Userinfo userinfo = null);

    /// <summary>
    /// 日志分页列表
    /// </summary>
    Task<IPagedList<Log>> GetPagedListAsync(DateTime? fromUtc = null, DateTime? toUtc = null, string message = "",
        LogLevel? logLevel = null, int pageIndex = 0, int pageSize = int.MaxValue);

    /// <summary>
    /// 按Id获取日志
    /// </summary>
    Task<Log> GetLogByIdAsync(int logId);
}
