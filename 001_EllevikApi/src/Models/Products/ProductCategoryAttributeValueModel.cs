/*
 * Entity-based record for one selectable value of an attribute, holding its per-language names.
 * The constructor starts Locales as an empty list.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Configuration;

namespace Ellevik.Api.Models.Products;

public partial record ProductCategoryAttributeValueModel : BaseEllevikEntityModel
{
    #region Ctor

    public ProductCategoryAttributeValueModel()
    {
        Locales = new List<AttributeLocalizedModel>();
    }

    #endregion

    #region Properties

    public string Name { get; set; }

    public bool IsPreSelected { get; set; }

    /// <summary>
    /// Links this value to its owning attribute by integer id.
    /// </summary>
    public int AttributeId { get; set; }

    public string PictureUrl { get; set; }

    public IList<AttributeLocalizedModel> Locales { get; set; }


    #endregion
}
