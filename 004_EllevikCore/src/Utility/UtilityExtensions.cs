/*
 * Extension-method shortcuts for display in views. The enum helpers forward to EnumUti; the string
 * and bool helpers fall back to placeholder text.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Core.Utility;

/// <summary>
/// 显示用扩展
/// </summary>
public static partial class UtilityExtensions
{
    /// <summary>
    /// 枚举的描述（DescriptionAttribute），没有时为名称
    /// </summary>
    public static string GetDescription(this Enum value) => EnumUti.GetDescription(value);

    /// <summary>
    /// 枚举类型的下拉列表
    /// </summary>
    public static List<SelectListItem> GetSelectList(this Type enumType, bool addDefaultItem = false, string selectedValue = null) =>
        EnumUti.GetSelectList(enumType, addDefaultItem, selectedValue);

    /// <summary>
    /// 空字符串显示为占位符
    /// </summary>
    public static string ToPlaceHolderString(this string value, string placeHolder = "-") =>
        string.IsNullOrWhiteSpace(value) ? placeHolder : value;

    /// <summary>
    /// 布尔值显示为 HTML：给定文字时显示该文字，以 "fa " 开头时显示为图标，为空时显示"是"/"否"
    /// </summary>
    public static string BoolToHtml(this bool value, string trueHtml = "", string falseHtml = "")
    {
        // Example: true with no arguments gives <span class="text-success">是</span>. False with
        // "fa fa-times" gives <i class="fa fa-times"></i>, with no colour class.
        var shown = value ? trueHtml : falseHtml;
        if (string.IsNullOrEmpty(shown))
            shown = value ? "是" : "否";

        // The prefix check needs the trailing space, so "fa-check" on its own is shown as text
        // inside the span.
        return shown.StartsWith("fa ")
            ? $"<i class=\"{shown}\"></i>"
            : $"<span class=\"{(value ? "text-success" : "text-danger")}\">{shown}</span>";
    }
}
