using System;

namespace Ellevik.Core.Domain.Logging;

/// <summary>系统日志</summary>
public partial class Log : BaseEntity
{
    /// <summary>日志级别Id</summary>
    public int LogLevelId { get; set; }

    /// <summary>日志级别</summary>
    public LogLevel LogLevel { get => (LogLevel)LogLevelId; set => LogLevelId = (int)value; }

    /// <summary>简短说明</summary>
    public string ShortMessage { get; set; }

    /// <summary>完整信息</summary>
    public string FullMessage { get; set; }

    /// <summary>IP地址</summary>
    public string IpAddress { get; set; }

    /// <summary>用户Id</summary>
    public int? UserinfoId { get; set; }

    /// <summary>页面网址</summary>
    public string PageUrl { get; set; }

    /// <summary>来源网址</summary>
    public string ReferrerUrl { get; set; }

    /// <summary>创建时间（UTC）</summary>
    public DateTime CreatedUtc { get; set; }
}
