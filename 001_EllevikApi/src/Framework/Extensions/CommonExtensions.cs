/*
 * Adds extension methods that parse strings into a Guid or a UTC time, project awaited task
 * results, and format, convert or compare DateTime values; most DateTime methods forward to
 * HtmlExtensions or CommonHelper.
 */
using System;
using System.Threading.Tasks;
using Ellevik.Core;

namespace Ellevik.Api.Framework.Extensions;

/// <summary>
/// 常用扩展
/// </summary>
public static partial class CommonExtensions
{
    #region String

    /// <summary>
    /// 字符串转 Guid；无效时为 Guid.Empty
    /// </summary>
    public static Guid ToGuid(this string value)
    {
        // Null, empty and malformed input all give Guid.Empty, so callers must treat that value as
        // "no id".
        return Guid.TryParse(value, out var guid) ? guid : Guid.Empty;
    }

    /// <summary>
    /// 本地时间字符串转 UTC 时间
    /// </summary>
    public static DateTime StringToUtcDateTime(this string value)
    {
        // DateTime.Parse throws on null or unparseable text; a value without an offset is taken as
        // local time by ToUniversalTime.
        return DateTime.Parse(value).ToUniversalTime();
    }

    #endregion

    #region Task

    /// <summary>
    /// 等待结果后取其成员；结果为 null 时返回默认值
    /// </summary>
    public static async Task<TResult> GetAsync<T, TResult>(this Task<T> task, Func<T, TResult> selector)
    {
        var value = await task;

        // A null awaited result returns default(TResult) without calling the selector, e.g. a null
        // entity gives 0 for an int Id.
        return value == null ? default : selector(value);
    }

    #endregion

    #region DateTime

    /// <summary>
    /// UTC 时间转本地时间字符串
    /// </summary>
    public static string UtcDateTimeToString(this DateTime value, bool showTime = false, string defaultValue = "")
    {
        return HtmlExtensions.UtcDateTimeToString(value, showTime, defaultValue);
    }

    /// <summary>
    /// UTC 时间转本地时间字符串；空时为 defaultValue
    /// </summary>
    public static string UtcDateTimeToString(this DateTime? value, bool showTime = false, string defaultValue = "")
    {
        return HtmlExtensions.UtcDateTimeToString(value, showTime, defaultValue);
    }

    /// <summary>
    /// 时间转字符串（不做时区转换）
    /// </summary>
    public static string DateTimeToString(this DateTime value, bool showTime = false)
    {
        return HtmlExtensions.DateTimeToString(value, showTime);
    }

    /// <summary>
    /// 时间转字符串（不做时区转换）；空时为空字符串
    /// </summary>
    public static string DateTimeToString(this DateTime? value, bool showTime = false)
    {
        return HtmlExtensions.DateTimeToString(value, showTime);
    }

    /// <summary>
    /// UTC 时间转本地时间
    /// </summary>
    public static DateTime? UtcDateTimeToToLocalTime(this DateTime value)
    {
        return CommonHelper.UtcDateTimeToToLocalTime(value);
    }

    /// <summary>
    /// UTC 时间转本地时间
    /// </summary>
    public static DateTime? UtcDateTimeToToLocalTime(this DateTime? value)
    {
        return CommonHelper.UtcDateTimeToToLocalTime(value);
    }

    /// <summary>
    /// 日期是否早于今天
    /// </summary>
    public static bool EarlierThanToday(this DateTime value)
    {
        // Only the date parts are compared with the local DateTime.Today, so any time earlier
        // today is neither earlier nor later than today.
        return value.Date < DateTime.Today;
    }

    /// <summary>
    /// 日期是否晚于今天
    /// </summary>
    public static bool LaterThanToday(this DateTime value)
    {
        return value.Date > DateTime.Today;
    }

    /// <summary>
    /// 所在月的最后一刻（最后一天 23:59:59）
    /// </summary>
    public static DateTime LastDayOfMonth(this DateTime value)
    {
        // The first of the month plus one month is the first of the next month, and minus one
        // second gives the last day at 23:59:59, e.g. day 30 for a 30-day month.
        return new DateTime(value.Year, value.Month, 1).AddMonths(1).AddSeconds(-1);
    }

    #endregion
}
