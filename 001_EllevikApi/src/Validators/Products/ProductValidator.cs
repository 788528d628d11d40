/*
 * Validates a ProductModel: ProductNo must be non-empty, and its trimmed value must not belong to
 * another stored product. The base class adds database rules for the Product entity.
 */
using FluentValidation;
using Ellevik.Api.Framework.Validators;
using Ellevik.Api.Models.Products;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;

namespace Ellevik.Api.Validators.Products;

/// <summary>
/// Represents product model validator
/// </summary>
public partial class ProductValidator : BaseEllevikValidator<ProductModel>
{
    #region Ctor

    public ProductValidator(IProductService productService, ILocalizationService localizationService)
    {
        RuleFor(x => x.ProductNo).NotEmpty().WithMessageAwait(localizationService.GetResourceAsync("products.product.fields.productNo.required"));
        RuleFor(x => x).MustAwait(async (x, context) =>
        {
            return await BeUniqueProductNoAsync(x, productService);
        }).WithMessage("商品编号已存在");
        SetDatabaseValidationRules<Product>();
    }

    /// <summary>
    /// 检查商品编号是否唯一
    /// </summary>
    protected virtual async Task<bool> BeUniqueProductNoAsync(ProductModel model, IProductService productService)
    {
        // The number is trimmed before lookup, so " A01 " is looked up as "A01".
        var pno = await productService.GetProductByNoAsync(model.ProductNo?.Trim());
        // The found product passes only if its Gid, formatted as 32 hex digits without hyphens,
        // equals model.Gid as a string, as when an existing product is re-saved.
        return pno is null || pno.Gid.ToString("N").Equals(model.Gid);
    }

    #endregion
}
