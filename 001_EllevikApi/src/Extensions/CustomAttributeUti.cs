/*
 * Looks up a submitted attribute value by key, turning a null map, a missing key or a null stored
 * value into an empty string.
 */
using System.Collections.Generic;
using Ellevik.Core.Domain.Common;

namespace Ellevik.Api.Extensions;

/// <summary>
/// 自定义属性提交值辅助方法
/// </summary>
public static class CustomAttributeUti
{
    /// <summary>
    /// 按控件名取提交的属性值（各控件类型均按文本保存）；未提交时为空字符串
    /// </summary>
    public static string GetCustomAttributeValueByKey(string key, AttributeControlType attributeControlType, Dictionary<string, string> attributeValues)
    {
        if (attributeValues == null || !attributeValues.TryGetValue(key, out var value))
            return string.Empty;

        return value ?? string.Empty;
    }
}
