/*
 * Builds the label/value rows shown for one product's detail page in the working language.
 * Product-name and brand rows are added first, each only if the product category's settings enable
 * it. Then each display field configured for the category and the requested field type adds one
 * row. Its label comes from either an attribute or a category BOM entry, and its value from the
 * product's field records for the working language.
 */
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Factories;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Helpers.Products;
using Ellevik.Api.Models.Products;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Generics;
using Ellevik.Core.Services.Brands;
using Ellevik.Core.Services.Localization;
using Ellevik.Core.Services.MedicalSupplies.MyMedicalSupplies;
using Ellevik.Core.Services.Products;
using Ellevik.Core.Utility;

namespace Ellevik.Api.Factories;

public class ProductDisplayFieldFactory(
	IBrandService brandService,
	ILocaleLocalizationService localeLocalizationService,
	IMyMedicalSuppliesDisplayFieldService medicalSuppliesDisplayFieldService,
	IMyMedicalSuppliesRecordService medicalSuppliesRecordService,
	IMyMedicalSuppliesService medicalSuppliesService,
	IMyMedicalSuppliesAttributeService medicalSuppliesAttributeService,
	IMyMedicalSuppliesBomService medicalSuppliesBomService,
	IProductService productService,
	ILocalizationService localizationService,
	ILanguageService languageService,
	MyMedicalSuppliesDisplayFieldsHelper medicalSuppliesDisplayFieldsHelper)
	: IProductDisplayFieldFactory
{
	/// <summary>
	/// Rows come out in a fixed order: name, brand, then display fields in the order GetListAsync
	/// returns them. Every row has FieldType "text".
	/// </summary>
	public async Task<List<PageDetailModel>> PrepareProductDisplayFieldPageDetailListModelAsync(
		int productId, ProductDisplayFieldType productDisplayFieldType)
	{
		var language = await languageService.GetWorkingLanguageAsync();

		var product = await productService.GetEntityByIdAsync(productId);

		// The product's ProductCategoryId drives both which fixed rows appear and which display
		// fields are listed.
		var categoryParaModel =
			await medicalSuppliesDisplayFieldsHelper.PrepareProductCategoryParaModelAsync(product.ProductCategoryId);

		var productDisplayFields =
			await medicalSuppliesDisplayFieldService.GetListAsync(product.ProductCategoryId, productDisplayFieldType);

		// 獲取資料記錄
		var productFieldRecords =
			await medicalSuppliesRecordService.GetListAsync(product.Id, language.Id);

		// Records are turned into a List so that Find can be called once per display field below.
		var pageDetailModel = productFieldRecords.ToList();

		var productDisplayField = new List<PageDetailModel>();

		if (categoryParaModel.ProductNameEnable)
			productDisplayField.Add(new PageDetailModel
			{
				Name = await localizationService.GetResourceAsync("products.product.fields.productName"),
				Value = product.ProductName,
				FieldType = "text"
			});

		// Value is null when no brand entity comes back for BrandId. Otherwise the brand name
		// passes through ToPlaceHolderString with "-".
		if (categoryParaModel.BrandEnable)
			productDisplayField.Add(new PageDetailModel
			{
				Name = await localizationService.GetResourceAsync("products.product.fields.brandName"),
				Value = (await brandService.GetEntityByIdAsync(product.BrandId))?.BrandName.ToPlaceHolderString("-"),
				FieldType = "text"
			});

		foreach (var productDisplayFieldValue in productDisplayFields)
		{
			var name = string.Empty;
			var value = string.Empty;
			// An attribute id above zero chooses the attribute as the label source. With an id of
			// 0, the BOM entry found by ProductCategoryBomId supplies the label instead.
			if (productDisplayFieldValue.ProductAttributeId > 0)
			{
				var attribute =
					await medicalSuppliesAttributeService.GetEntityByIdAsync(productDisplayFieldValue
						.ProductAttributeId);

				// The label is the attribute's Name as returned by GetLocalizedAsync.
				name = await localizationService.GetLocalizedAsync(attribute, x => x.Name);

				var attributeControlType = attribute.AttributeControlType;
				var type = attributeControlType.ToString().ToLower();
			}
			else
			{
				var customerProductBom =
					await medicalSuppliesBomService.GetEntityByIdAsync(productDisplayFieldValue.ProductCategoryBomId);

				// The label is the BOM entry's Name, taken through the same localization call as
				// the attribute path.
				name = await localizationService.GetLocalizedAsync(customerProductBom, x => x.Name);

				var customerProductBan = customerProductBom.AutoCreate;
			}

			// Records are matched to display fields by the field's Key. With no match the value
			// stays null; a matched value goes through ToPlaceHolderString with "-".
			var value1 = pageDetailModel.Find(x => x.Key == productDisplayFieldValue.Key);
			var val = value1?.Value.ToPlaceHolderString("-");
			productDisplayField.Add(new PageDetailModel
			{
				Name = name,
				Value = val,
				FieldType = "text"
			});
		}

		return productDisplayField;
	}
}
