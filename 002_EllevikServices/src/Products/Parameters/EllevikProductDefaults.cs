using Ellevik.Core.Caching;

namespace Ellevik.Services.Products.Parameters;

/// <summary>
/// 表示产品默认值
/// </summary>
public static class EllevikProductDefaults
{
    #region Caching defaults

    #region Product

    /// <summary>
    /// 通过产品Id获取字段列表（模板） 缓存密钥
    /// </summary>
    /// <remarks>
    /// {0} : 产品ID
    /// {1} : language ID (attribute value names are localized)
    /// </remarks>
    public static CacheKey ProductFieldListByIdCacheKey => new("Ellevik.product.fieldlist.byid.{0}.{1}", ProductFieldListByIdPrefix);

    /// <summary>
    /// One product's field lists in every language (and its parameters)
    /// </summary>
    /// <remarks>
    /// {0} : 产品ID
    /// </remarks>
    public static string ProductFieldListByProductIdPrefix => "Ellevik.product.fieldlist.byid.{0}.";

    /// <summary>
    /// Must equal the key template up to "{0}". Category, category attribute and category BOM
    /// consumers remove by this prefix to drop every product's field list at once.
    /// </summary>
    public static string ProductFieldListByIdPrefix => "Ellevik.product.fieldlist.byid.";

    /// <summary>
    /// 通过产品Id获取产品参数 缓存密钥 (under the field-list prefix, so the same removals drop it)
    /// </summary>
    /// <remarks>
    /// {0} : 产品ID
    /// </remarks>
    public static CacheKey ProductParametersByIdCacheKey => new("Ellevik.product.fieldlist.byid.{0}.parameters", ProductFieldListByIdPrefix);

    /// <summary>
    /// 通过产品Gid获取产品 缓存密钥
    /// </summary>
    /// <remarks>
    /// {0} : 产品Gid
    /// </remarks>
    public static CacheKey ProductByGuidCacheKey => new("Ellevik.product.byguid.{0}", ProductByGuidPrefix);

    /// <summary>
    /// Keys use the Gid formatted with "N" (32 hex digits, no hyphens), as the product consumer
    /// removes them. A key built in another format would never be removed.
    /// </summary>
    public static string ProductByGuidPrefix => "Ellevik.product.byguid.";

    /// <summary>
    /// 通过产品Id获取sub产品BOM列表（模板） 缓存密钥
    /// </summary>
    /// <remarks>
    /// {0} : 产品ID
    /// </remarks>
    public static CacheKey ProductSubProductBomCacheKey => new("Ellevik.product.subproductbom.byid.{0}", ProductSubProductBomPrefix);

    /// <summary>
    /// Must stay equal to the sub-product BOM key template up to "{0}", so that removal by prefix
    /// matches these keys.
    /// </summary>
    public static string ProductSubProductBomPrefix => "Ellevik.product.subproductbom.byid.";

    #endregion

    #region Product Category Attribute
    /// <summary>
    /// Gets a product category attribute model prefix
    /// <remarks>
    /// {0} : product category attribute id
    /// </remarks>
    /// </summary>
    /// <returns>Name string</returns>
    public static string ProductCategoryAttributeControlModelName(int productCategoryAttributeId)
    {
        // For example, attribute id 12 gives "product_category_attribute_12".
        return string.Format(ProductCategoryAttributePrefix, productCategoryAttributeId);
    }

    private static string ProductCategoryAttributePrefix => "product_category_attribute_{0}";


    /// <summary>
    /// 通过产品种类属性Gid获取产品种类属性 缓存密钥
    /// </summary>
    /// <remarks>
    /// {0} : Gid
    /// </remarks>
    public static CacheKey ProductCategoryAttributeByGidKey => new("Ellevik.productcategoryattribute.byguid.{0}", ProductCategoryAttributeByGidPrefix);
    /// <summary>
    /// Private, so only the exact Gid key is removed, never the whole prefix.
    /// </summary>
    private static string ProductCategoryAttributeByGidPrefix => "Ellevik.productcategoryattribute.byguid.";

    #endregion

    #region Product BOM

    /// <summary>
    /// Gets a product BOM model prefix
    /// </summary>
    /// <returns>Name string</returns>
    public static string ProductBomControlModelName(int productBomId)
    {
        // For example, BOM id 7 gives "product_bom_7".
        return string.Format(ProductBomPrefix, productBomId);
    }
    /// <summary>
    /// This is a format template, not a cache prefix. Names from the BOM number template also begin
    /// with "product_bom_", so a starts-with match on that text catches both.
    /// </summary>
    public static string ProductBomPrefix => "product_bom_{0}";


    /// <summary>
    /// Gets a product BOM number model prefix
    /// </summary>
    /// <returns>Name string</returns>
    public static string ProductBomNumberControlModelName(int categoryBomId)
    {
        return string.Format(ProductBomNumberPrefix, categoryBomId);
    }
    public static string ProductBomNumberPrefix => "product_bom_number_{0}";

    #endregion

    #region Product Category BOM

    /// <summary>
    /// Gets a product category BOM model prefix
    /// </summary>
    /// <returns>Name string</returns>
    public static string ProductCategoryBomControlModelName(int productCategoryBomId)
    {
        return string.Format(ProductCategoryBomPrefix, productCategoryBomId);
    }
    private static string ProductCategoryBomPrefix => "product_category_bom_{0}";

    #endregion

    #region Pictures

    /// <summary>
    /// Gets a product assoc picture model prefix
    /// </summary>
    /// <returns>Name string</returns>
    public static string ProductAssoPictureControlName(string controlName)
    {
        // The control name is inserted verbatim. A null name gives "product_asso_picture_".
        return string.Format(ProductAssoPicturePrefix, controlName);
    }
    private static string ProductAssoPicturePrefix => "product_asso_picture_{0}";

    #endregion

    #endregion
}
