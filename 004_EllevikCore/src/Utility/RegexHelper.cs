/*
 * Strips characters with a regex. \w matches Unicode letters in .NET, so Chinese text is kept.
 * Example: "a b/c-1" becomes "abc-1"; null or empty input gives an empty string.
 */
using System.Text.RegularExpressions;

namespace Ellevik.Core.Utility;

/// <summary>
/// 正则帮助
/// </summary>
public static partial class RegexHelper
{
    /// <summary>
    /// 去掉特殊字符（只保留文字、数字、下划线与连字符）
    /// </summary>
    public static string FilterSpechars(string input)
    {
        return string.IsNullOrEmpty(input) ? string.Empty : Regex.Replace(input, @"[^\w\-]", string.Empty);
    }
}
