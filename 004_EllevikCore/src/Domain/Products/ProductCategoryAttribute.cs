using System;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品类别属性
/// </summary>
public partial class ProductCategoryAttribute : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 属性键
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 属性单位
    /// </summary>
    public string ProductAttributeSku { get; set; }

    /// <summary>
    /// 输入提示
    /// </summary>
    public string TextPrompt { get; set; }

    /// <summary>
    /// 切换属性值
    /// </summary>
    public string SwitchProductAttributeValue { get; set; }

    /// <summary>
    /// 产品类别标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 控件类型标识
    /// </summary>
    public int AttributeControlTypeId { get; set; }

    /// <summary>
    /// 控件类型
    /// </summary>
    public AttributeControlType AttributeControlType
    {
        get => (AttributeControlType)AttributeControlTypeId;
        set => AttributeControlTypeId = (int)value;
    }

    /// <summary>
    /// 是否必填
    /// </summary>
    public bool IsRequired { get; set; }

    /// <summary>
    /// 切换属性标识
    /// </summary>
    public int SwitchProductAttributeId { get; set; }

    /// <summary>
    /// 切换类别物料标识
    /// </summary>
    public int SwitchProductCategoryBomId { get; set; }

    /// <summary>
    /// 切换类别物料值
    /// </summary>
    public string SwitchProductCategoryBomValue { get; set; }

    /// <summary>
    /// 是否库存字段
    /// </summary>
    public bool IsStockFiled { get; set; }

    /// <summary>
    /// 来源属性标识
    /// </summary>
    public int SourceProductAttributeId { get; set; }

    /// <summary>
    /// 是否列表显示
    /// </summary>
    public bool ListDisplay { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }

    /// <summary>
    /// 固定属性（值为类别属性标识）
    /// </summary>
    public enum PropertyName
    {
        /// <summary>
        /// 80托盘件数
        /// </summary>
        WithPalletNumber80 = 1,

        /// <summary>
        /// 92托盘件数
        /// </summary>
        WithPalletNumber92 = 2,

        /// <summary>
        /// 100托盘件数
        /// </summary>
        WithPalletNumber100 = 3
    }
}
