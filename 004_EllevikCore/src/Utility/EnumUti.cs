/*
 * Turns enum members into display text, dictionaries and MVC select lists. GetDescription is the
 * shared source of text: the DescriptionAttribute on the member's field, or else the member name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Core.Utility;

/// <summary>
/// 枚举帮助
/// </summary>
public static partial class EnumUti
{
    /// <summary>
    /// 描述（DescriptionAttribute），没有时为名称
    /// </summary>
    public static string GetDescription(Enum value)
    {
        if (value == null)
            return string.Empty;

        var name = value.ToString();
        // For a value with no single named member, GetField finds nothing and the text from
        // ToString is returned as it is.
        var field = value.GetType().GetField(name);

        return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
    }

    /// <summary>
    /// 枚举值的名称
    /// </summary>
    public static string GetName<TEnum>(int value) where TEnum : struct, Enum
    {
        return Enum.GetName(typeof(TEnum), value) ?? string.Empty;
    }

    /// <summary>
    /// 描述 → 值 的字典
    /// </summary>
    public static Dictionary<string, int> GetDictionaryList(Type enumType)
    {
        var result = new Dictionary<string, int>();
        foreach (Enum value in Enum.GetValues(enumType))
            result.TryAdd(GetDescription(value), Convert.ToInt32(value));

        return result;
    }

    /// <summary>
    /// 下拉列表（文本为描述，值为整数值）
    /// </summary>
    /// <param name="enumType">枚举类型</param>
    /// <param name="addDefaultItem">是否在最前加"请选择"（值为 0）</param>
    /// <param name="selectedValue">选中的值</param>
    public static List<SelectListItem> GetSelectList(Type enumType, bool addDefaultItem = false, string selectedValue = null)
    {
        var items = Enum.GetValues(enumType).Cast<Enum>()
            .Select(value => new SelectListItem { Text = GetDescription(value), Value = Convert.ToInt32(value).ToString() })
            .ToList();
        if (addDefaultItem)
            items.Insert(0, new SelectListItem { Text = "请选择", Value = "0" });

        // Matching is against the integer string. For example, selectedValue "20" selects
        // WorkflowAuditStatus.Passed, and "0" selects the default item when one was added. A null
        // value selects nothing.
        foreach (var item in items)
            item.Selected = item.Value == selectedValue;

        return items;
    }
}
