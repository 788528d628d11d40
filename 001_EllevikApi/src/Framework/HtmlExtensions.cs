/*
 * Formats DateTime and money values for display with fixed date patterns, optionally converting
 * UTC to local time first.
 */
using System;
using Ellevik.Core;

namespace Ellevik.Api.Framework;

/// <summary>
/// 页面显示格式
/// </summary>
public static partial class HtmlExtensions
{
    #region Fields

    private const string DateFormat = "yyyy-MM-dd";
    private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

    #endregion

    #region Methods

    /// <summary>
    /// UTC 时间转本地时间字符串；空时为 defaultValue
    /// </summary>
    public static string UtcDateTimeToString(DateTime? value, bool showTime = false, string defaultValue = "")
    {
        // Conversion happens first, and a null result from it falls through to defaultValue in
        // DateTimeToString.
        return DateTimeToString(CommonHelper.UtcDateTimeToToLocalTime(value), showTime, defaultValue);
    }

    /// <summary>
    /// 时间转字符串（不做时区转换）；空时为 defaultValue
    /// </summary>
    public static string DateTimeToString(DateTime? value, bool showTime = false, string defaultValue = "")
    {
        // showTime picks "yyyy-MM-dd HH:mm:ss" over "yyyy-MM-dd"; HH is the 24-hour clock.
        return value?.ToString(showTime ? DateTimeFormat : DateFormat) ?? defaultValue;
    }

    /// <summary>
    /// 金额转字符串
    /// </summary>
    public static string MoneyToString(decimal value, bool showTag = false, string currencyCode = "", bool showZero = true)
    {
        // Forwards to a decimal extension method of the same name.
        return value.MoneyToString(showTag, currencyCode, showZero);
    }

    #endregion
}
