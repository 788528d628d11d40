/*
 * Collects static helpers for local date ranges, walking up a parent chain, UTC and local time
 * conversion, one-letter and random codes, string trimming and truncation, and reading a field
 * from a list row by reflection. ConvertToUtcRangeWithDefault works on local calendar days and
 * turns its bounds into UTC through the private ToUtc.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Ellevik.Core.Infrastructure;

namespace Ellevik.Core;

/// <summary>
/// 通用帮助
/// </summary>
public static partial class CommonHelper
{
    /// <summary>
    /// 默认文件提供者（启动时设置）
    /// </summary>
    public static IEllevikFileProvider DefaultFileProvider { get; set; }

    /// <summary>
    /// 把本地日期字符串转为 UTC 区间；为空时起始为当月 1 日，结束为今天。
    /// inclusiveEnd 为 true 时结束为结束日 23:59:59（用于 &lt;=），否则为次日 0 点（用于 &lt;）
    /// </summary>
    public static (DateTime rangeStartDateUtc, DateTime rangeEndDateUtc) ConvertToUtcRangeWithDefault(string rangeStart,
        string rangeEnd, bool inclusiveEnd = false)
    {
        var today = DateTime.Today;
        // Parsing uses the current culture and keeps only the date part; an empty or unparsable
        // start falls back to the first day of the current month.
        var start = DateTime.TryParse(rangeStart, out var s) ? s.Date : new DateTime(today.Year, today.Month, 1);
        // One day is added so the end is the following midnight; an empty end gives tomorrow at
        // 00:00 local, or 23:59:59 today when inclusiveEnd takes off one second.
        var end = (DateTime.TryParse(rangeEnd, out var e) ? e.Date : today).AddDays(1);
        if (inclusiveEnd)
            end = end.AddSeconds(-1);

        // Both bounds are read as local wall-clock times and converted using the local time zone.
        return (ToUtc(start), ToUtc(end));
    }

    /// <summary>
    /// 年月的时间区间（月为 0 时为全年，年为 0 时为今年）；结束为最后一天 23:59:59
    /// </summary>
    public static (DateTime start, DateTime end) GetDateTimeRange(int year, int month)
    {
        if (year <= 0)
            year = DateTime.Now.Year;

        // A month outside 1 to 12 starts on January 1 and spans the whole year; year 0 with month
        // 13 gives January 1 to December 31 23:59:59 of the current year.
        var start = new DateTime(year, month is >= 1 and <= 12 ? month : 1, 1);
        var end = (month is >= 1 and <= 12 ? start.AddMonths(1) : start.AddYears(1)).AddSeconds(-1);

        return (start, end);
    }

    /// <summary>
    /// candidateParentId 是否为 id 自身或其下级：沿 parentIdOf 向上查找至 0（顶级）；走过的编号不再走，已存的环也会结束
    /// </summary>
    public static async Task<bool> IsSelfOrDescendantAsync(int id, int candidateParentId, Func<int, Task<int>> parentIdOf)
    {
        var visited = new HashSet<int>();
        // Walks upward from candidateParentId through parentIdOf and stops at 0, or when
        // HashSet.Add rejects an id already seen, which ends a cycle. Example: id 3 and candidate
        // 7 with parents 7→5→3 returns true at 3; with 7→5→0 it returns false. A candidate equal
        // to id returns true at once.
        for (var currentId = candidateParentId; currentId != 0 && visited.Add(currentId); currentId = await parentIdOf(currentId))
        {
            if (currentId == id)
                return true;
        }

        return false;
    }

    /// <summary>
    /// UTC 时间转本地时间
    /// </summary>
    public static DateTime? UtcDateTimeToToLocalTime(DateTime? utcDateTime)
    {
        if (!utcDateTime.HasValue)
            return null;

        // The value is treated as UTC whatever its Kind, then shifted to the local zone.
        return DateTime.SpecifyKind(utcDateTime.Value, DateTimeKind.Utc).ToLocalTime();
    }

    /// <summary>
    /// 时间戳（Unix 毫秒）；空时为 0
    /// </summary>
    public static long GetTimeStamp(DateTime? utcDateTime)
    {
        if (!utcDateTime.HasValue)
            return 0;

        // Marking the value as UTC gives a zero offset, so the local zone never shifts the result.
        return new DateTimeOffset(DateTime.SpecifyKind(utcDateTime.Value, DateTimeKind.Utc)).ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// 去掉所有空白字符
    /// </summary>
    public static string RemoveSpaces(string str)
    {
        // Drops every char.IsWhiteSpace character, tabs and newlines included; null gives an empty
        // string.
        return string.IsNullOrEmpty(str) ? string.Empty : new string(str.Where(c => !char.IsWhiteSpace(c)).ToArray());
    }

    /// <summary>
    /// 一位字母的年份代码（2000 年为 A，每 26 年循环）
    /// </summary>
    public static string OneLetterYearCode(int year)
    {
        // Adding 26 before the second modulo keeps years before 2000 in range: 2026 gives A again
        // and 1999 gives Z.
        return ((char)('A' + ((year - 2000) % 26 + 26) % 26)).ToString();
    }

    /// <summary>
    /// 一位字母的月份代码（1 月为 A … 12 月为 L）；月为 0 时为空
    /// </summary>
    public static string OneLetterMonthCode(int month)
    {
        return month is >= 1 and <= 12 ? ((char)('A' + month - 1)).ToString() : string.Empty;
    }

    /// <summary>
    /// 由 Guid 生成短名称（小写字母与数字）
    /// </summary>
    public static string GenerateShortNameByGuid(Guid? guid = null, int length = 12)
    {
        // Format "N" gives 32 lowercase hexadecimal digits with no hyphens, and the length is
        // clamped to the range 1 to 32.
        var name = (guid ?? Guid.NewGuid()).ToString("N");
        return name.Substring(0, Math.Clamp(length, 1, name.Length));
    }

    /// <summary>
    /// 生成指定位数的随机数字码
    /// </summary>
    public static string GenerateRandomDigitCode(int length)
    {
        // Each digit comes from RandomNumberGenerator.GetInt32(10), so every digit 0 to 9 is
        // equally likely; a negative length makes Enumerable.Range throw.
        return new string(Enumerable.Range(0, length).Select(_ => (char)('0' + RandomNumberGenerator.GetInt32(10))).ToArray());
    }

    /// <summary>
    /// 确保字符串不超过最大长度，超出时截断并追加后缀
    /// </summary>
    public static string EnsureMaximumLength(string str, int maxLength, string postfix = null)
    {
        if (string.IsNullOrEmpty(str) || str.Length <= maxLength)
            return str;

        // The postfix counts toward maxLength: "abcdefgh" with 6 and "..." gives "abc...". When
        // the postfix is longer than maxLength, only the postfix is returned.
        var keep = string.IsNullOrEmpty(postfix) ? maxLength : Math.Max(maxLength - postfix.Length, 0);
        return str.Substring(0, keep) + postfix;
    }

    /// <summary>
    /// 截断字符串，可追加省略号
    /// </summary>
    public static string Truncate(string str, int maxLength, bool appendEllipsis = false)
    {
        return EnsureMaximumLength(str, maxLength, appendEllipsis ? "..." : null);
    }

    /// <summary>
    /// 读取列表中某行对象的字段值（字段名不区分大小写）
    /// </summary>
    public static object GetFieldValue<T>(IList<T> list, int row, string field)
    {
        var item = list[row];
        if (item == null || string.IsNullOrEmpty(field))
            return null;

        // Dictionary rows are searched by key ignoring case; a missing key yields null, because
        // FirstOrDefault returns a default pair.
        if (item is IDictionary<string, object> dictionary)
            return dictionary.FirstOrDefault(p => p.Key.Equals(field, StringComparison.OrdinalIgnoreCase)).Value;

        // Other rows are read through a public instance property found ignoring case; if no such
        // property exists, the result is null.
        return item.GetType()
            .GetProperty(field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?
            .GetValue(item);
    }

    /// <summary>
    /// 本地时间转 UTC
    /// </summary>
    private static DateTime ToUtc(DateTime localDateTime)
    {
        // Resetting Kind to Unspecified makes ConvertTimeToUtc treat the value as a plain local
        // wall-clock time, whatever Kind parsing produced.
        return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(localDateTime, DateTimeKind.Unspecified), TimeZoneInfo.Local);
    }
}
