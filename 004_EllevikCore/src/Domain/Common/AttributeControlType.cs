using System.ComponentModel;

namespace Ellevik.Core.Domain.Common;

/// <summary>
/// 属性控件类型
/// </summary>
public enum AttributeControlType
{
    /// <summary>
    /// 下拉框
    /// </summary>
    [Description("下拉框")]
    DropdownList = 1,

    /// <summary>
    /// 单选框
    /// </summary>
    [Description("单选框")]
    RadioList = 2,

    /// <summary>
    /// 复选框
    /// </summary>
    [Description("复选框")]
    Checkboxes = 3,

    /// <summary>
    /// 文本框
    /// </summary>
    [Description("文本框")]
    TextBox = 4,

    /// <summary>
    /// 多行文本框
    /// </summary>
    [Description("多行文本框")]
    MultilineTextBox = 5,

    /// <summary>
    /// 日期选择
    /// </summary>
    [Description("日期选择")]
    DateSelect = 6,

    /// <summary>
    /// 文件
    /// </summary>
    [Description("文件")]
    File = 7,

    /// <summary>
    /// 图片方块
    /// </summary>
    [Description("图片方块")]
    ImageSquares = 8,

    /// <summary>
    /// 关联图片
    /// </summary>
    [Description("关联图片")]
    AssociationPicture = 9,

    /// <summary>
    /// 整数文本框
    /// </summary>
    [Description("整数文本框")]
    IntegerTextBox = 10,

    /// <summary>
    /// 日期时间
    /// </summary>
    [Description("日期时间")]
    DateTimeBoole = 11
}
