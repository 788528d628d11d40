/*
 * Builds dropdown items for pallet types. It looks up the category attribute keyed
 * "product_pallet_type", loads its values, and turns each into an item whose text is the localized
 * value name and whose value is the value's id. A "none" entry with value "0" can be put first.
 */
using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Microsoft.AspNetCore.Mvc.Rendering;
using Ellevik.Services.Localization;

namespace Ellevik.Services.Products;

/// <summary>
/// PalletService
/// </summary>
public class PalletService : IPalletService
{
    #region Fields
    private readonly IProductCategoryAttributeService _productCategoryAttributeService;
    private readonly IProductCategoryAttributeValueService _productCategoryAttributeValueService;
    private readonly ILocalizationService _localizationService;
    #endregion

    #region Ctor
    public PalletService(IProductCategoryAttributeService productCategoryAttributeService,
        IProductCategoryAttributeValueService productCategoryAttributeValueService,
        ILocalizationService localizationService)
    {
        _productCategoryAttributeService = productCategoryAttributeService; 
        _productCategoryAttributeValueService = productCategoryAttributeValueService;
        _localizationService = localizationService;
    }
    #endregion
    #region Methods
    /// <summary>
    /// Gets a list
    /// </summary>
    /// <returns>entities</returns>
    public async Task<IList<SelectListItem>> GetPalletTypeListAsync(bool insertNone = true)
    {
        var palletAttribute = await _productCategoryAttributeService.GetProductCategoryAttributeByKeyAsync("product_pallet_type");

        // A missing attribute yields null rather than an empty list, so callers must check for
        // null before binding the result.
        if(palletAttribute is null) 
            return null;

        var palletValueAttributes = await _productCategoryAttributeValueService.GetListAsync(palletAttribute.Id);

        // SelectAwait awaits each localization call in sequence, so items keep the order the value
        // service returned.
        var palletList = await palletValueAttributes.SelectAwait(async( value) => new SelectListItem { 
            Text = await _localizationService.GetLocalizedAsync(value, v =>v.Name ),
            Value = value.Id.ToString() }
            ).ToListAsync();

        // Inserting at index 0 places the none entry ahead of every pallet value.
        if(insertNone)
            palletList.Insert(0, new SelectListItem { 
                Text = await _localizationService.GetResourceAsync("common.pallet.none"),
                Value = "0" });

        return palletList;
    }
    
    #endregion
}
