/*
 * Provides a general conversion that tries several strategies in turn, and a formatter that turns
 * a decimal into a money string with a leading code or symbol.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Ellevik.Core;

/// <summary>
/// 通用扩展
/// </summary>
public static partial class CommonExtensions
{
    /// <summary>
    /// 转换为指定类型（空值得到默认值）
    /// </summary>
    public static T To<T>(this object value)
    {
        if (value == null)
            return default;

        if (value is T typed)
            return typed;

        // Nullable targets use their underlying type, so To<int?> goes through the int converter.
        var destinationType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        // An empty string gives the default for any non-string target: "" to int? gives null, and
        // to int gives 0.
        if (value is string str && string.IsNullOrEmpty(str) && destinationType != typeof(string))
            return default;

        // Tries the target's TypeConverter first, then the source's, then an enum conversion, then
        // Convert.ChangeType, which throws when no conversion applies.
        var destinationConverter = TypeDescriptor.GetConverter(destinationType);
        if (destinationConverter.CanConvertFrom(value.GetType()))
            return (T)destinationConverter.ConvertFrom(null, CultureInfo.InvariantCulture, value);

        var sourceConverter = TypeDescriptor.GetConverter(value.GetType());
        if (sourceConverter.CanConvertTo(destinationType))
            return (T)sourceConverter.ConvertTo(null, CultureInfo.InvariantCulture, value, destinationType);

        // Covers numeric sources, such as 2 converted to an enum value.
        if (destinationType.IsEnum)
            return (T)Enum.ToObject(destinationType, value);

        return (T)Convert.ChangeType(value, destinationType, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 金额转字符串（千分位、两位小数），货币代码或符号在前
    /// </summary>
    /// <param name="value">金额</param>
    /// <param name="showTag">是否用 HTML 标签包裹</param>
    /// <param name="currencyCode">货币代码或符号</param>
    /// <param name="showZero">为 false 时零金额返回空字符串</param>
    public static string MoneyToString(this decimal value, bool showTag = false, string currencyCode = "", bool showZero = true)
    {
        if (value == decimal.Zero && !showZero)
            return string.Empty;

        var code = currencyCode ?? string.Empty;
        // A code ending in a letter gets a space and a symbol does not: 1234.5 with "USD" gives
        // "USD 1,234.50", with "$" gives "$1,234.50", and -3 with "$" gives "-$3.00", with the
        // sign before the code.
        if (code.Length > 0 && char.IsLetter(code[^1]))
            code += " ";

        var text = (value < 0 ? "-" : string.Empty) + code + Math.Abs(value).ToString("N2", CultureInfo.InvariantCulture);

        return showTag ? $"<span class=\"money\">{text}</span>" : text;
    }
}
