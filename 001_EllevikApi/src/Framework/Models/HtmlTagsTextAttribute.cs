using System;

namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 标记：属性为含 HTML 标签的文本
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public partial class HtmlTagsTextAttribute : Attribute
{
}
