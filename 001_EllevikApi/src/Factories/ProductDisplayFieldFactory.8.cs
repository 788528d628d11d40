/*
 * Builds the row data for two paged grids as lists of string-keyed dictionaries: purchase product
 * rows, and supplier quotation price rows with their price conversions. Each method loads the
 * category's parameter model and its display field list once, then for each entity in the page it
 * loads the related records and fills one dictionary. It adds fixed keys, then one value per
 * display field taken from key/value records, then trailing figures. Both methods end by assigning
 * DataSource and calling LoadPagedList with the input page, so the paging data always comes from
 * the input list.
 */
using AutoMapper;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Products;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Service.Common;
using Ellevik.Core.Service.Contracts;
using Ellevik.Core.Service.Media;
using Ellevik.Core.Service.Orders;
using Ellevik.Core.Service.Products;
using Ellevik.Core.Service.Quality;
using Ellevik.Core.Service.Suppliers;
using Ellevik.Core.Utility;

namespace Ellevik.Api.Factories;

/// <summary>
/// 产品展示字段工厂
/// </summary>
public partial class ProductDisplayFieldFactory : IProductDisplayFieldFactory
{
    /// <summary>
    /// Turns one page of purchase products into dictionary rows; merge drops the contract batch
    /// column and forExcel swaps picture-backed field values for the picture's alt text.
    /// </summary>
    public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(
        IPagedList<PurchaseProduct> purchaseProductList, ProductDisplayFieldPagedListModel model,
        ProductDisplayFieldType productDisplayFieldType, bool merge = false, bool forExcel = false)
    {
        // An empty page returns the model untouched, so DataSource and the paging data are not set
        // in that case.
        if (purchaseProductList.Count == 0)
            return model;

        purchaseProductList.Select(pp => pp.ProductId).ToArray();

        // The category id is read from the incoming model and cast with the null-forgiving
        // operator, so callers must set ProductCategoryId before calling.
        var categoryParaModel = await _productCategoryFactory.PrepareProductCategoryParaModelAsync((int)model.ProductCategoryId!);

        // The returned display fields decide which per-field keys each row gets and the order in
        // which they are added.
        var productDisplayFields = await _productDisplayFieldService.GetListAsync((int)model.ProductCategoryId!,
            productDisplayFieldType);
        var productFieldRecordListItems = new List<Dictionary<string, object>>();
        foreach (var pp in purchaseProductList)
        {
            var product = await _productService.GetEntityByIdAsync(pp.ProductId);
            var orderProduct = await _orderProductService.GetEntityByIdAsync(pp.OrderProductId);

            // Page index 0 with size int.MaxValue loads every record of the order product, so the
            // Find calls below search the full set.
            var orderProductRecords = (await _orderProductRecordService.GetPagedListAsync(orderProduct.Id, 0, int.MaxValue)).ToList();

            var model2 = new Dictionary<string, object>
            {
                { "id", pp.Id }
            };

            // Only unmerged rows carry a contract batch, found by following order product to order
            // to contract.
            if (!merge)
            {
                var order = await _orderService.GetEntityByIdAsync(orderProduct.OrderId);
                model2.Add("contractBatch", await _contractService.GetEntityByIdAsync(order.ContractId).GetAsync(m => m.ContractBatch));
            }

            model2.Add("productNo", product.ProductNo);
            if (categoryParaModel.ProductNameEnable)
            {
                model2.Add("productName", product.ProductName);
            }

            if (categoryParaModel.BrandEnable)
            {
                var brand = await _brandService.GetEntityByIdAsync(product.BrandId);
                // The brand lookup may return null, and the null-conditional keeps that from
                // throwing before the placeholder conversion.
                model2.Add("brandName", brand?.BrandName.ToPlaceHolderString());
            }

            foreach (var item in productDisplayFields)
            {
                string? productFieldRecordValue;
                // For these three keys in Excel output, the stored value is treated as a path.
                // Path.GetFileName reduces "img/a.png" to "a.png", and if a picture with that file
                // name exists, its AltAttribute replaces the value.
                if (forExcel && (item.Key.Equals("product_pole_direction") ||
                                 item.Key.Equals("product_category_attribute_10") ||
                                 item.Key.Equals("product_category_attribute_121")))
                {
                    var productFieldRecord = orderProductRecords.Find(pfrv =>
                        pfrv.Key.Equals(item.Key));
                    productFieldRecordValue = productFieldRecord?.Value.ToPlaceHolderString();
                    var filename = Path.GetFileName(productFieldRecordValue);
                    var picture = await _pictureService.GetPictureByFilenameAsync(filename);
                    if (picture != null)
                    {
                        productFieldRecordValue = picture.AltAttribute;
                    }
                }
                else
                {
                    var productFieldRecord = orderProductRecords.Find(pfrv =>
                        pfrv.Key.Equals(item.Key));
                    productFieldRecordValue = productFieldRecord?.Value.ToPlaceHolderString();
                }

                // The cap colour shows "-" when the related add-water-cap record is "无" or "No",
                // whatever colour value was stored.
                if (item.Key.Equals("product_add_water_cap_color"))
                {
                    if (orderProductRecords.Find(opr => opr.Key.Equals("product_add_water_cap"))?.Value == "无" ||
                        orderProductRecords.Find(opr => opr.Key.Equals("product_add_water_cap"))?.Value == "No")
                    {
                        productFieldRecordValue = "-";
                    }
                }

                // The same rule applies here: the front size is replaced by "-" when the front
                // adhesive label record is "无" or "No".
                if (item.Key.Equals("product_front_size"))
                {
                    if (orderProductRecords.Find(opr => opr.Key.Equals("product_front_adhesive_label"))?.Value == "无" ||
                        orderProductRecords.Find(opr => opr.Key.Equals("product_front_adhesive_label"))?.Value == "No")
                    {
                        productFieldRecordValue = "-";
                    }
                }

                // The top size is replaced by "-" when the top adhesive label record is "无" or
                // "No".
                if (item.Key.Equals("product_top_size"))
                {
                    if (orderProductRecords.Find(opr => opr.Key.Equals("product_top_adhesive_label"))?.Value == "无" ||
                        orderProductRecords.Find(opr => opr.Key.Equals("product_top_adhesive_label"))?.Value == "No")
                    {
                        productFieldRecordValue = "-";
                    }
                }

                // This guard keeps a display field from overwriting a key added earlier, such as
                // productNo. Dictionary.Add throws on a duplicate key, and the keys added after
                // this loop use Add with no guard.
                if (!model2.ContainsKey(item.Key))
                {
                    model2.Add(item.Key, productFieldRecordValue);
                }
            }

            var palletType =
                await _productCategoryAttributeValueService.GetEntityByIdAsync(orderProduct.PalletTypeId);
            model2.Add("palletType", palletType?.Name.ToPlaceHolderString());
            model2.Add("palletSize", orderProduct.PalletSize);
            model2.Add("palletQuantity", orderProduct.PalletQuantity);
            model2.Add("palletNo", orderProduct.PalletNo);
            model2.Add("palletDescription", orderProduct.PalletDescription);
            // Available quantity is stock minus locked stock; for example, Quantity 500 and
            // LockQuantity 120 give 380.
            model2.Add("availableQuantity", product.Quantity - product.LockQuantity);
            model2.Add("purchaseQuantity", pp.PurchaseQuantity);
            model2.Add("inStorageQuantity", pp.InStorageQuantity);
            productFieldRecordListItems.Add(model2);
        }

        model.DataSource = productFieldRecordListItems;
        // Paging metadata is copied from the input page, so page numbers match the query even
        // though rows are dictionaries.
        model.LoadPagedList(purchaseProductList);

        return model;
    }

    /// <summary>
    /// Turns one page of supplier product prices into dictionary rows with attributes, container
    /// loading, and prices in the quotation currency and in USD.
    /// </summary>
    public async Task<SupplierProductPricePagedListModel> PrepareSupplierQuotationPagedListModelAsync(
        IPagedList<SupplierProductPrice> supplierProductPriceList, SupplierProductPricePagedListModel model,
        ProductDisplayFieldType productDisplayFieldType)
    {
        // The published language flagged IsCenter is used to localize brand names below.
        var language = await _languageService.GetEntityByPropAsync(l => l.Published && l.IsCenter);
        // The quotation from the model gives the category, supplier and currency used for every
        // row of the page.
        var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(model.SupplierQuotationId);

        var categoryParaModel = await _productCategoryFactory.PrepareProductCategoryParaModelAsync(supplierQuotation.ProductCategoryId);

        var productDisplayFields =
            await _productDisplayFieldService.GetListAsync(supplierQuotation.ProductCategoryId, productDisplayFieldType);

        var productFieldRecordListItems = new List<Dictionary<string, object>>();
        foreach (var supplierProductPrice in supplierProductPriceList)
        {
            var product = await _productService.GetEntityByIdAsync(supplierProductPrice.ProductId);
            // These are the field records of this product within this quotation, and every
            // attribute lookup below searches only them.
            var productFieldRecords2 =
                await _productFieldRecordService.GetAllAsAsync(p => p, product.Id, supplierQuotation.Id);

            var model2 = new Dictionary<string, object>
                             {
                                 { "id", supplierProductPrice.Id }, { "productNo", product.ProductNo }
                             };
            if (categoryParaModel.ProductNameEnable)
            {
                model2.Add("productName",
                    product.ProductName);
            }

            if (categoryParaModel.ProductReferenceNoEnable)
            {
                model2.Add("productReferenceNo", product.ProductReferenceNo);
            }

            if (categoryParaModel.BrandEnable)
            {
                var brand = await _brandService.GetEntityByIdAsync(product.BrandId);
                model2.Add("brandName",
                    (await brand.GetLocalizedAsync(b => b.BrandName, language.Id))
                    .ToPlaceHolderString());
            }

            foreach (var item in productDisplayFields)
            {
                string productFieldRecordValue;
                // Unlike the purchase method, these picture-backed keys are always resolved to the
                // picture's AltAttribute when a matching file name is found, not only for Excel.
                if (item.Key.Equals("product_pole_direction") ||
                    item.Key.Equals("product_category_attribute_10") ||
                    item.Key.Equals("product_category_attribute_121"))
                {
                    var productFieldRecord = productFieldRecords2.Find(pfrv =>
                        pfrv.Key.Equals(item.Key));
                    productFieldRecordValue = productFieldRecord?.Value.ToPlaceHolderString();
                    var filename = Path.GetFileName(productFieldRecordValue);
                    var picture = await _pictureService.GetPictureByFilenameAsync(filename);
                    if (picture != null)
                    {
                        productFieldRecordValue = picture.AltAttribute;
                    }
                }
                else
                {
                    var productFieldRecord = productFieldRecords2.Find(pfrv =>
                        pfrv.Key.Equals(item.Key));
                    productFieldRecordValue = productFieldRecord?.Value.ToPlaceHolderString();
                }

                if (!model2.ContainsKey(item.Key))
                {
                    model2.Add(item.Key, productFieldRecordValue);
                }
            }

            // The is-pattern binds tighter than &&, so this reads as "key is one of the three and
            // value is non-empty". The flag is set on the shared model as soon as any row matches
            // and is never cleared here.
            if (productFieldRecords2.Any(pfr =>
                pfr.Key is "product_category_attribute_data_1" or "product_category_attribute_35" or "product_category_attribute_36" &&
                !string.IsNullOrEmpty(pfr.Value)))
            {
                model.TabNameEnable = true;
            }

            // Upload is enabled only by a non-empty data_1 record; an empty value does not count.
            if (productFieldRecords2.Any(pfr => pfr.Key is "product_category_attribute_data_1" &&
                                                !string.IsNullOrEmpty(pfr.Value)))
            {
                model.UploadEnable = true;
            }

            // Container loading applies when attribute_33 or attribute_34 exists, or any key
            // contains "cpd_" in any letter case. A row with only attribute_33 gets the enable
            // flag but no containerLoading value.
            if (productFieldRecords2.Any(pfr => pfr.Key is "product_category_attribute_33" or "product_category_attribute_34" ||
                                                pfr.Key.Contains("cpd_", StringComparison.InvariantCultureIgnoreCase)))
            {
                model2.Add("containerLoadingRateEnable", true);

                // Convert.ToInt32 of a null string is 0, so a missing attribute_33 makes the
                // carton count 0.
                var carton = Convert.ToInt32(productFieldRecords2.Find(pfr => pfr.Key is "product_category_attribute_33")?
                                                 .Value); // 外箱数量

                if (productFieldRecords2.Any(pfr => pfr.Key is "product_category_attribute_34"))
                {
                    // Integer division truncates; for example, carton 1000 and attribute_34 value
                    // 30 give 33.
                    model2.Add("containerLoading",
                        carton / Convert.ToInt32(
                            productFieldRecords2.Find(pfr => pfr.Key is "product_category_attribute_34")!
                                .Value));
                }
                else
                {
                    if (productFieldRecords2.Any(pfr =>
                            pfr.Key.Contains("cpd_", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // The cpd_ records are picked by DisplayOrder 3, 12, 13, 36 and 37.
                        // Position 3 is optional, and when it is absent the volume uses only
                        // positions 12 and 13.
                        var position3 = productFieldRecords2.FirstOrDefault(pfr1 =>
                            pfr1.Key.Contains("cpd_", StringComparison.InvariantCultureIgnoreCase) &&
                            pfr1.DisplayOrder == 3)!;
                        var position12 = productFieldRecords2.FirstOrDefault(pfr1 =>
                            pfr1.Key.Contains("cpd_", StringComparison.InvariantCultureIgnoreCase) &&
                            pfr1.DisplayOrder == 12)!;
                        var position13 = productFieldRecords2.FirstOrDefault(pfr1 =>
                            pfr1.Key.Contains("cpd_", StringComparison.InvariantCultureIgnoreCase) &&
                            pfr1.DisplayOrder == 13)!;
                        var position36 = productFieldRecords2.FirstOrDefault(pfr1 =>
                            pfr1.Key.Contains("cpd_", StringComparison.InvariantCultureIgnoreCase) &&
                            pfr1.DisplayOrder == 36)!;
                        var position37 = productFieldRecords2.FirstOrDefault(pfr1 =>
                            pfr1.Key.Contains("cpd_", StringComparison.InvariantCultureIgnoreCase) &&
                            pfr1.DisplayOrder == 37)!;

                        // For example, positions 12, 13 and 3 of 40, 30 and 20 give 24000.
                        var firstConvertedVolume = position3 != null
                            ? Convert.ToInt32(position12.Value) * Convert.ToInt32(position13.Value) *
                              Convert.ToInt32(position3.Value)
                            : Convert.ToInt32(position12.Value) * Convert.ToInt32(position13.Value);

                        var boxUnitValue = productFieldRecords2.Find(pfr =>
                            pfr.Key is "product_category_attribute_box_unit" or "product_category_attribute_71");
                        // The numerator is 16390 when the box unit record is "Inch" and 1000000
                        // otherwise.
                        var convertStep = boxUnitValue != null && boxUnitValue.Value.Equals("Inch")
                            ? 16390
                            : 1000000;

                        // Each integer division truncates. Tracing 1000000 / 24000 gives 41,
                        // divided by position 36 = 2 gives 20, divided by position 37 = 1 gives
                        // 20.
                        var convertedVolume =
                            (convertStep / firstConvertedVolume / Convert.ToInt32(position36.Value) /
                             Convert.ToInt32(position37.Value));

                        model2.Add("containerLoading", convertedVolume);
                    }
                }
            }
            else
            {
                model2.Add("containerLoadingRateEnable", false);
            }

            // Attribute values are listed by the product's brand id, and the filter below applies
            // only when the brand column is enabled.
            var productCategoryAttributeValue =
                await _productCategoryAttributeValueService.GetListAsync(product.BrandId);
            if (categoryParaModel.BrandEnable && productCategoryAttributeValue.Count > 0)
            {
                if (!await _productCategoryAttributeValueService.HasAnyKeyAsync(
                        productFieldRecords2.Find(pfr => pfr.Key.Equals("product_category_attribute_4"))?.Value,
                        productCategoryAttributeValue))
                {
                    // When attribute_4 matches none of the brand's values, the row is left out of
                    // DataSource. Model flags set earlier for this row stay set, and the paging
                    // data still counts it.
                    continue;
                }
            }

            model2.Add("quantity", supplierProductPrice.Quantity);
            model2.Add("moq", supplierProductPrice.Moq);
            model2.Add("lockQuantity", supplierProductPrice.LockQuantity);
            model2.Add("validPrice", supplierProductPrice.ValidPrice);

            // The automatically calculated price is used when enabled, otherwise the entered
            // price.
            var purchasePriceContainRatio = supplierProductPrice.AutomaticCalcPriceEnable
                ? supplierProductPrice.AutomaticCalcPrice
                : supplierProductPrice.Price;
            // Converts one unit of the chosen price from the price's own currency to USD, using
            // the stored rates of both currencies.
            var originPriceInUsd = await _currencyFactory.ExchangeAsync(supplierProductPrice.CurrencyId,
                (await _currencyService.GetEntityByIdAsync(supplierProductPrice.CurrencyId)).Rate, 1,
                (await _currencyService.GetEntityByPropAsync(c => c.CurrencyCode == "USD")).Rate,
                purchasePriceContainRatio);
            // The per-pound USD figure comes from PricingUtils using this product's data.
            var lbPriceNotContainRatio = PricingUtils.ExchangeProductWeightLb(originPriceInUsd, product);
            model2.Add("originPriceUSD", Math.Round(originPriceInUsd, 4));
            model2.Add("poundPriceUSD", Math.Round(lbPriceNotContainRatio, 4));

            // This looks up a quotation for the same supplier, product and category to average
            // pound prices with.
            var r = await _supplierQuotationService.GetEntityByPropAsync(sqp =>
                sqp.SupplierId == supplierQuotation.SupplierId && sqp.ProductId == supplierProductPrice.ProductId &&
                sqp.ProductCategoryId == product.ProductCategoryId);
            // The average is added only for a positive pound price; for example, 2.0 and 3.0 give
            // 2.5, rounded to 4 places.
            if (r is { PoundPrice: > 0 })
            {
                var commonR = Math.Round((lbPriceNotContainRatio + r.PoundPrice) / 2, 4);
                model2.Add("usagePoundPriceUSD", commonR);
            }

            // When three reference entries are found, they are joined as
            // "No|price——No|price——No|price".
            var r2 = await _productService.GetTop3(product.ProductCategoryId);
            if (r2.Found)
            {
                model2.Add("otherPoundPrice",
                    $"{r2.First.QuotationNo}|{r2.First.Price.ToString().ToPlaceHolderString()}——{r2.Second.QuotationNo}|{r2.Second.Price.ToString().ToPlaceHolderString()}——{r2.Third.QuotationNo}|{r2.Third.Price.ToString().ToPlaceHolderString()}");
            }

            var cr = await _currencyService.GetEntityByIdAsync(supplierQuotation.CurrencyId);
            // When the currencies match, the value is simply PackQuantity times the price; for
            // example, 10 × 1.5 = 15. Otherwise the conversion passes PackQuantity into the
            // quantity argument, where the USD conversions pass 1.
            var mmPriceNotContainRatio = supplierProductPrice.CurrencyId != supplierQuotation.CurrencyId
                ? await _currencyFactory.ExchangeAsync(supplierProductPrice.CurrencyId,
                    (await _currencyService.GetEntityByIdAsync(supplierProductPrice.CurrencyId)).Rate,
                    product.PackQuantity, cr.Rate, purchasePriceContainRatio)
                : Convert.ToDecimal(product.PackQuantity) * purchasePriceContainRatio;

            model2.Add("price", supplierProductPrice.Price);
            model2.Add("priceContainRatio", supplierProductPrice.PriceContainRatio);
            model2.Add("miningRate", supplierProductPrice.MiningRate);
            model2.Add("automaticCalcPriceEnable", supplierProductPrice.AutomaticCalcPriceEnable);
            model2.Add("automaticCalcPrice", supplierProductPrice.AutomaticCalcPrice);
            // The currency code and rate come from the quotation currency, while currencyId is the
            // price's own currency.
            model2.Add("currencyCode", cr.CurrencyCode);
            model2.Add("currencyId", supplierProductPrice.CurrencyId);
            model2.Add("quotationCurrencyId", supplierQuotation.CurrencyId);
            model2.Add("quotationCurrencyRate", cr.Rate);
            model2.Add("purchasePriceContainRatio", purchasePriceContainRatio);
            model2.Add("mmPriceNotContainRatioRmb", Math.Round(mmPriceNotContainRatio, 4));
            // 美金核价===========
            var purchasePriceContainRatioUsd = supplierProductPrice.AutomaticCalcPriceEnable
                ? supplierProductPrice.AutomaticCalcPrice
                : supplierProductPrice.Price;
            // 1. 获取配置中是否参与核价
            var r3 = await _exchangeRateSettingService.GetEntityByPropAsync(sqp =>
                sqp.CurrencyId == supplierQuotation.CurrencyId &&
                sqp.ProductCategoryId == product.ProductCategoryId);
            // USD verification figures are computed only when an exchange-rate setting for the
            // quotation currency and category has IsParticipateInVerification set. Otherwise the
            // three keys are filled with 0, so every row still has them.
            if (r3 is { IsParticipateInVerification: true })
            {
                var originPriceInUsd2 = await _currencyFactory.ExchangeAsync(supplierProductPrice.CurrencyId,
                    (await _currencyService.GetEntityByIdAsync(supplierProductPrice.CurrencyId)).Rate, 1,
                    (await _currencyService.GetEntityByPropAsync(c => c.CurrencyCode == "USD")).Rate,
                    purchasePriceContainRatioUsd);
                var lbPriceNotContainRatio2 = PricingUtils.ExchangeProductWeightLb(originPriceInUsd2, product);
                // The USD pack figure is PackQuantity times the rounded-free per-pound USD price;
                // for example, 10 × 0.25 = 2.5.
                var mmPriceNotContainRatio2 = product.PackQuantity * lbPriceNotContainRatio2;
                model2.Add("originPriceUsd", originPriceInUsd2);
                model2.Add("poundPriceUsd", Math.Round(lbPriceNotContainRatio2, 4));
                model2.Add("mmPriceNotContainRatioUsd", Math.Round(mmPriceNotContainRatio2, 4));
            }
            else
            {
                model2.Add("originPriceUsd", 0);
                model2.Add("poundPriceUsd", 0);
                model2.Add("mmPriceNotContainRatioUsd", 0);
            }

            // This second lookup passes true and fills a separate reference column in the same
            // three-entry format.
            var r4 = await _productService.GetTop3(product.ProductCategoryId, true);
            if (r4.Found)
            {
                model2.Add("otherOriPrice2",
                    $"{r4.First.QuotationNo}|{r4.First.Price.ToString().ToPlaceHolderString()}——{r4.Second.QuotationNo}|{r4.Second.Price.ToString().ToPlaceHolderString()}——{r4.Third.QuotationNo}|{r4.Third.Price.ToString().ToPlaceHolderString()}");
            }

            // 美金核价===========
            productFieldRecordListItems.Add(model2);
        }

        model.DataSource = productFieldRecordListItems;
        // Paging data comes from the input page, so its counts can exceed the rows in DataSource
        // when rows were skipped.
        model.LoadPagedList(supplierProductPriceList);

        return model;
    }
}
