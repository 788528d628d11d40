using System;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.System;

/// <summary>
/// 系统日志详情
/// </summary>
public record LogDetailModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 日志级别
    /// </summary>
    public string LogLevel { get; set; }

    /// <summary>
    /// 简短说明
    /// </summary>
    public string ShortMessage { get; set; }

    /// <summary>
    /// 完整内容
    /// </summary>
    public string FullMessage { get; set; }

    /// <summary>
    /// IP地址
    /// </summary>
    public string IpAddress { get; set; }

    /// <summary>
    /// 用户姓名
    /// </summary>
    public string Realname { get; set; }

    /// <summary>
    /// 页面地址
    /// </summary>
    public string PageUrl { get; set; }

    /// <summary>
    /// 来源地址
    /// </summary>
    public string ReferrerUrl { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedTime { get; set; }
}
