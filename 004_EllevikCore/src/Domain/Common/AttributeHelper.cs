/*
 * Reports whether an attribute control type takes its input from a set of predefined values.
 */
namespace Ellevik.Core.Domain.Common;

/// <summary>
/// 属性控件辅助方法
/// </summary>
public static class AttributeHelper
{
    /// <summary>
    /// 控件是否从可选值中取值（下拉框、单选框、复选框、图片方块）
    /// </summary>
    public static bool ShouldHaveValues(AttributeControlType attributeControlType)
    {
        // Only these four types give true; for example TextBox (4), AssociationPicture (9) and any
        // undefined number cast to the enum give false.
        return attributeControlType == AttributeControlType.DropdownList
            || attributeControlType == AttributeControlType.RadioList
            || attributeControlType == AttributeControlType.Checkboxes
            || attributeControlType == AttributeControlType.ImageSquares;
    }
}
