/*
 * Validates a BrandModel: the name must be non-empty, and no other stored brand may hold the same
 * trimmed name. The base class adds database rules taken from the Brand entity.
 */
using FluentValidation;
using Ellevik.Api.Framework.Validators;
using Ellevik.Api.Models.Brands;
using Ellevik.Core.Domain.Brands;
using Ellevik.Services.Brands;
using Ellevik.Services.Localization;

namespace Ellevik.Api.Validators.Brands;

/// <summary>
/// Represents brand model validator
/// </summary>
public partial class BrandValidator : BaseEllevikValidator<BrandModel>
{
    #region Ctor

    public BrandValidator(IBrandService brandService, ILocalizationService localizationService)
    {
        RuleFor(x => x.BrandName).NotEmpty().WithMessageAwait(localizationService.GetResourceAsync("brands.brand.fields.brandName.required"));
        // The rule targets the whole model because the check needs both name and id. Its message
        // is a fixed literal, not a localized resource.
        RuleFor(x => x).MustAwait(async (x, context) =>
        {
            return await BeUniqueBrandNameAsync(x, brandService);
        }).WithMessage("品牌名称已存在");
        SetDatabaseValidationRules<Brand>();
    }

    /// <summary>
    /// 检查品牌名称是否唯一
    /// </summary>
    protected virtual async Task<bool> BeUniqueBrandNameAsync(BrandModel model, IBrandService brandService)
    {
        var brand = await brandService.GetBrandByNameAsync(model.BrandName?.Trim());
        // A match on the model's own Id counts as unique, so an unchanged brand can be saved
        // again.
        return brand is null || brand.Id == model.Id;
    }

    #endregion
}
