/*
 * Writes error entries to the Log repository and reads them back, either one at a time or as a
 * filtered page. Each entry records the message, the exception text, the request's client IP, page
 * URL and referrer, and the UTC time. The synchronous Error blocks on ErrorAsync, so both paths
 * store the same record.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Logging;
using Ellevik.Data;
using Microsoft.AspNetCore.Http;

namespace Ellevik.Services.Logging;

/// <summary>
/// 系统日志（写入数据库）
/// </summary>
public partial class DefaultLogger : ILogger
{
    #region Fields

    private readonly IRepository<Log> _logRepository;
    private readonly IWebHelper _webHelper;
    private readonly IHttpContextAccessor _httpContextAccessor;

    #endregion

    #region Ctor

    public DefaultLogger(IRepository<Log> logRepository,
        IWebHelper webHelper,
        IHttpContextAccessor httpContextAccessor)
    {
        _logRepository = logRepository;
        _webHelper = webHelper;
        _httpContextAccessor = httpContextAccessor;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 记录错误
    /// </summary>
    public virtual async Task ErrorAsync(string message, Exception exception = null, Userinfo userinfo = null)
    {
        // Short text is cut to 200 characters, the IP to 50 and the URLs to 800. FullMessage keeps
        // the whole exception text, including its stack trace.
        var log = new Log
        {
            LogLevel = LogLevel.Error,
            ShortMessage = CommonHelper.EnsureMaximumLength(message ?? string.Empty, 200),
            FullMessage = exception?.ToString() ?? string.Empty,
            IpAddress = CommonHelper.EnsureMaximumLength(_webHelper.GetCurrentIpAddress(), 50),
            UserinfoId = userinfo?.Id,
            PageUrl = CommonHelper.EnsureMaximumLength(_webHelper.GetThisPageUrl(true), 800),
            ReferrerUrl = CommonHelper.EnsureMaximumLength(_httpContextAccessor.HttpContext?.Request.Headers.Referer.ToString(), 800),
            CreatedUtc = DateTime.UtcNow
        };

        await _logRepository.InsertAsync(log, false);
    }

    /// <summary>
    /// 记录错误（同步）
    /// </summary>
    public virtual void Error(string message, Exception exception = null, Userinfo userinfo = null)
    {
        // Blocks the calling thread until the insert finishes. GetAwaiter().GetResult rethrows the
        // original exception rather than wrapping it in an AggregateException.
        ErrorAsync(message, exception, userinfo).GetAwaiter().GetResult();
    }

    /// <summary>
    /// 日志分页列表（新的在前）
    /// </summary>
    public virtual async Task<IPagedList<Log>> GetPagedListAsync(DateTime? fromUtc = null, DateTime? toUtc = null, string message = "",
        LogLevel? logLevel = null, int pageIndex = 0, int pageSize = int.MaxValue)
    {
        return await _logRepository.GetAllPagedAsync(query =>
        {
            // Both date bounds are inclusive.
            if (fromUtc.HasValue)
                query = query.Where(l => fromUtc.Value <= l.CreatedUtc);
            if (toUtc.HasValue)
                query = query.Where(l => toUtc.Value >= l.CreatedUtc);
            if (logLevel.HasValue)
            {
                // The level is turned into its int before the query, so the filter compares
                // against the stored LogLevelId column.
                var logLevelId = (int)logLevel.Value;
                query = query.Where(l => logLevelId == l.LogLevelId);
            }
            // A null or empty message applies no text filter; otherwise the text may appear in
            // either the short or the full message.
            if (!string.IsNullOrEmpty(message))
                query = query.Where(l => l.ShortMessage.Contains(message) || l.FullMessage.Contains(message));

            // Newest entries come first, so page 0 holds the most recent logs.
            return query.OrderByDescending(l => l.CreatedUtc);
        }, pageIndex, pageSize);
    }

    /// <summary>
    /// 按Id获取日志
    /// </summary>
    public virtual async Task<Log> GetLogByIdAsync(int logId)
    {
        return await _logRepository.GetByIdAsync(logId);
    }

    #endregion
}
