/*
 * Validates a ProductCategoryModel: Name must be non-empty, and no other category may already use
 * it. The base class adds database rules for the ProductCategory entity. The uniqueness rule runs
 * on the whole model because it compares both name and Gid.
 */
using FluentValidation;
using Ellevik.Api.Framework.Validators;
using Ellevik.Api.Models.Products;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;

namespace Ellevik.Api.Validators.Products;

/// <summary>
/// Represents product category model validator
/// </summary>
public partial class ProductCategoryValidator : BaseEllevikValidator<ProductCategoryModel>
{
    #region Ctor

    public ProductCategoryValidator(IProductCategoryService productCategoryService, ILocalizationService localizationService)
    {
        RuleFor(x => x.Name).NotEmpty().WithMessageAwait(localizationService.GetResourceAsync("products.productCategory.fields.categoryName"));
        RuleFor(x => x).MustAwait(async (x, context) =>
        {
            return await BeUniqueProductCategoryModelAsync(x, productCategoryService);
        }).WithMessage("商品分类名称已存在");
        SetDatabaseValidationRules<ProductCategory>();
    }

    /// <summary>
    /// Loads the full list from GetListAsync(true) and scans it in memory. The match is exact and
    /// case-sensitive with no trimming, and Find returns the first match.
    /// </summary>
    protected virtual async Task<bool> BeUniqueProductCategoryModelAsync(ProductCategoryModel model, IProductCategoryService productCategoryService)
    {
        //check unique product category with full name
        var pc = (await productCategoryService.GetListAsync(true)).ToList().Find(pc => pc.Name.Equals(model.Name));
        // "N" formats the Gid as 32 hex digits without hyphens, so model.Gid must be in that exact
        // form to be recognised as the same category.
        return pc is null || pc.Gid.ToString("N").Equals(model.Gid);

    }

    #endregion
}
