/*
 * Writes one attribute record per submitted attribute for a product, first blanking a value when a
 * linked BOM form entry reads "false" or when a linked attribute holds a different value, then
 * resolving an option id for option-based control types before passing everything to the record
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Models.Attributes;
using Ellevik.Core.Domain.Common;
using Ellevik.Services.Products;

namespace Ellevik.Api.Factories.Products;

public class ProductAttributeRecordFactory : IProductAttributeRecordFactory
{
    private readonly IProductAttributeRecordService _productAttributeRecordService;

    public ProductAttributeRecordFactory(IProductAttributeRecordService productAttributeRecordService)
    {
        _productAttributeRecordService = productAttributeRecordService;
    }

    public virtual async Task InsertOrUpdateProductAttributeRecordAsync(int productId, List<AttributeModel> attributeModels, List<BomFormModel> bomFormModels)
    {
        // An empty attribute list writes nothing.
        if (attributeModels.Count == 0)
        {
            return;
        }
        foreach (var attribute in attributeModels)
        {
            var value = attribute.Value;

            if (!string.IsNullOrEmpty(attribute.SwitchProductCategoryBomKey))
            {
                var formModel = bomFormModels.Find(b =>
                b.Key.Equals(attribute.SwitchProductCategoryBomKey));

                // The match on "false" ignores case; a missing form entry leaves the value
                // unchanged.
                if (formModel?.Value.ToString().Equals("false", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    value = "";
                }
            }

            if (!string.IsNullOrEmpty(attribute.SwitchProductAttributeKey))
            {
                var switchValue = attributeModels.Find(a =>
                    a.Key.Equals(attribute.SwitchProductAttributeKey))?.Value;

                // When the linked attribute is absent, switchValue is null, so the values differ
                // and this value is blanked.
                if (!attribute.SwitchProductAttributeValue.Equals(switchValue))
                {
                    value = "";
                }

            }

            // A failed parse leaves controlType at its default.
            Enum.TryParse(attribute.ControlType, out AttributeControlType controlType);

            var optoinId = 0;

            if (AttributeHelper.ShouldHaveValues(controlType))
            {
                // optoinId stays 0 when no option text matches the value or its Value is not an
                // integer.
                int.TryParse(attribute.Values.ToList().Find(v => v.Text.Equals(value))?.Value, out optoinId);
            }
            // Every attribute reaches the service, including blanked ones, so earlier values get
            // overwritten with "".
            await _productAttributeRecordService.InsertOrUpdateAttributeRecordAsync(productId, attribute.Key, value, optoinId);
        }
    }
}
