/*
 * Carries one attribute bound to a product category, with its localized names, a select list for
 * its control type and two string-to-int lookup maps for the product attribute and category BOM
 * switch targets. The constructor fills every collection so a new instance never exposes a null
 * list or map.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Configuration;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Products;

public partial record ProductCategoryAttributeModel : BaseEllevikModel
{
    #region Ctor

    public ProductCategoryAttributeModel()
    {
        // Setters can still replace these collections with null, so the constructor only covers
        // freshly created instances.
        Locales = new List<AttributeLocalizedModel>();
        AttributeControlTypeList = Array.Empty<SelectListItem>();
        SwitchdProductAttributeList = new Dictionary<string, int>();
        SwitchdCategoryBomList = new Dictionary<string, int>();
    }

    #endregion

    #region Properties
    public string Gid { get; set; } //唯一码

    public string ProductCategoryGid { get; set; } //绑定产品分类Gid

    public string ProductCategorySystemName { get; set; } //产品分类的SystemName

    /// <summary>
    /// Null means no control type has been chosen yet.
    /// </summary>
    public int? AttributeControlTypeId { get; set; }

    public string Name { get; set; } //属性名

    public string Key { get; set; } //属性关键字码 ：用于基础码表  MaterialSave等等,或者毛坯使用的那个

    public string ProductAttributeSku { get; set; }//产品属性SKU码，用于注塑、油漆计价

    public bool IsRequired { get; set; }

    public string TextPrompt { get; set; }

    public int SwitchProductAttributeId { get; set; }

    public string SwitchProductAttributeValue { get; set; }

    public int SwitchProductCategoryBomId { get; set; }

    public string SwitchProductCategoryBomValue { get; set; }

    public bool IsStockFiled { get; set; }

    public int SourceProductAttributeId { get; set; }


    public bool ListDisplay { get; set; }

    public int DisplayOrder { get; set; }

    public IList<AttributeLocalizedModel> Locales { get; set; }

    public IEnumerable<SelectListItem> AttributeControlTypeList { get; set; }

    /// <summary>
    /// Keys are case-sensitive by default, and adding a duplicate key through Add throws.
    /// </summary>
    public Dictionary<string, int> SwitchdProductAttributeList { get; set; }

    public Dictionary<string, int> SwitchdCategoryBomList { get; set; }


    #endregion
}
