/*
 * Turns a category's BOM definitions and a submitted BOM form into stored product BOM links,
 * creating or reusing sub-products where needed. PrepareProductBomHtmlForFormAsync renders the
 * form for a category. InsertOrUpdateProductBomAsync reads the submitted entries back: modal
 * entries link to a product chosen by Gid, and toggle entries set to true go through
 * AutoCreateBomProductAsync. That method picks a number-building creator from the target
 * category's SystemName, then copies attribute values and sub-BOM links from the parent product's
 * tree onto the new product. The factory keeps no state beyond the injected services, so its
 * public methods need no call order.
 */
using Ellevik.Api.Extensions;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Attributes;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Brands;
using Ellevik.Services.Products;

namespace Ellevik.Api.Factories.Products;

public class ProductBomFactory : IProductBomFactory
{
    #region fileds

    /// <summary>
    /// Services injected by the constructor. Each method below reads categories, BOM definitions,
    /// products and attribute or field records through these.
    /// </summary>
    private readonly IProductCategoryService _productCategoryService;
    private readonly IProductService _productService;
    private readonly IProductBomService _productBomService;
    private readonly IProductCategoryAttributeService _productCategoryAttributeService;
    private readonly IProductAttributeRecordService _productAttributeRecordService;
    private readonly IProductFieldRecordService _productFieldRecordService;
    private readonly IBrandService _brandService;
    private readonly IProductCategoryBomService _categoryBomService;

    #endregion

    #region Ctor

    public ProductBomFactory(IProductCategoryService productCategoryService,
        IProductService productService,
        IProductBomService productBomService,
        IProductCategoryAttributeService productCategoryAttributeService,
        IProductAttributeRecordService productAttributeRecordService,
        IProductFieldRecordService productFieldRecordService,
        IBrandService brandService,
        IProductCategoryBomService categoryBomService)
    {
        _productCategoryService = productCategoryService;
        _productService = productService;
        _productBomService = productBomService;
        _productCategoryAttributeService = productCategoryAttributeService;
        _productAttributeRecordService = productAttributeRecordService;
        _productFieldRecordService = productFieldRecordService;
        _brandService = brandService;
        _categoryBomService = categoryBomService;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns null when no product has the given id. Otherwise it returns a model whose only set
    /// value is Number = 1; nothing from the product is copied into it.
    /// </summary>
    public virtual async Task<ProductBomModel> PrepareProductBomListModelAsync(int productId)
    {
        var product = await _productService.GetEntityByIdAsync(productId);
        if (product is null)
            return null;

        return new ProductBomModel {Number = 1};
    }

    /// <summary>
    /// Builds the form by joining one HTML fragment for each BOM definition of the category, in the
    /// order GetListAsync returns them. A category with no BOM definitions yields an empty string.
    /// </summary>
    public virtual async Task<string> PrepareProductBomHtmlForFormAsync(int categoryId)
    {
        var outHtml = string.Empty;
        var categoryBoms = await _categoryBomService.GetListAsync(categoryId);
        foreach (var bom in categoryBoms)
        {
            // Auto-create definitions also need their target category's AutoProductNoEnabled flag.
            // That category is loaded once per such definition inside the loop.
            if (bom.AutoCreate)
            {
                outHtml +=
                    BomParserHelper.PrepareAutoCreateCategoryBomFormHtml(bom,
                        (await _productCategoryService.GetEntityByIdAsync(bom.ProductCategoryId)).AutoProductNoEnabled);
            }
            else
            {
                outHtml += BomParserHelper.PrepareCategoryBomFormHtml(bom);
            }
        }

        return outHtml;
    }

    /// <summary>
    /// Entries are handled in two passes over the same list: all "modal" entries first, then all
    /// "toggle" entries. Other control types are ignored. Each processed entry upserts one BOM slot
    /// of productId, keyed by ProductCategoryBomId, with number 1.
    /// </summary>
    public virtual async Task InsertOrUpdateProductBomAsync(int productId, List<BomFormModel> bomFormModels,
        bool isCustomerProduct = false)
    {
        // An empty submission returns before anything is loaded, so no slot is touched.
        if (bomFormModels.Count == 0)
            return;

        var product = await _productService.GetEntityByIdAsync(productId);
        var productBoms = await _categoryBomService.GetListAsync(product.ProductCategoryId);

        var modalBoms = bomFormModels.FindAll(bf => bf.ControlType.Equals("modal")).ToList();
        foreach (var bom in modalBoms)
        {
            if (!string.IsNullOrEmpty(bom.SwitchProductCategoryBomKey))
            {
                // The switch key should match the Key of another submitted model; when none does,
                // the entry is kept as sent. A switch reading "false" in any letter
                // case clears this entry on the caller's own object, so the slot is saved with
                // product id 0.
                var switchBomModel = bomFormModels.Find(a => a.Key.Equals(bom.SwitchProductCategoryBomKey));
                if (switchBomModel != null && switchBomModel.Value.ToString().Equals("false", StringComparison.CurrentCultureIgnoreCase))
                {
                    bom.ProductGid = "";
                    bom.Value = "";
                }
            }

            // For a cleared or unmatched Gid, the lookup finds no product. The slot is then
            // written with product id 0 rather than skipped.
            var selectProduct = await _productService.GetProductByGuidAsync(bom.ProductGid.ToGuid());
            await _productBomService.InsertOrUpdateProductBomAsync(productId, bom.ProductCategoryBomId,
                selectProduct?.Id ?? 0, 1);
        }

        var closeBoms = bomFormModels.FindAll(bf => bf.ControlType.Equals("toggle")).ToList();
        foreach (var bom in closeBoms)
        {
            // Same switch rule as the modal pass. Clearing Value here also makes the "true" test
            // below fail, so a switched-off toggle stores product id 0.
            if (!string.IsNullOrEmpty(bom.SwitchProductCategoryBomKey))
            {
                var switchBomModel = bomFormModels.Find(a => a.Key.Equals(bom.SwitchProductCategoryBomKey));
                if (switchBomModel.Value.ToString().Equals("false", StringComparison.CurrentCultureIgnoreCase))
                {
                    bom.ProductGid = "";
                    bom.Value = "";
                }
            }

            Product selectedProduct = null;
            // Only a Value reading "true" in any letter case creates or reuses a sub-product. Any
            // other value, including "", saves the slot empty.
            if (bom.Value.ToString().Equals("true", StringComparison.CurrentCultureIgnoreCase))
            {
                selectedProduct = await AutoCreateBomProductAsync(product, bom, bomFormModels, isCustomerProduct);
            }

            await _productBomService.InsertOrUpdateProductBomAsync(productId, bom.ProductCategoryBomId,
                selectedProduct?.Id ?? 0, 1);
            // The slot is written before this check. An unaudited sub-product is then updated a
            // second time with UpdateFieldRecord set, while an audited one is left as
            // AutoCreateBomProductAsync saved it.
            if (selectedProduct != null && !selectedProduct.Audited)
            {
                selectedProduct.UpdateFieldRecord = true;
                await _productService.UpdateAsync(selectedProduct);
            }

            selectedProduct = null;
        }
    }

    /// <summary>
    /// Returns null, not an empty list, when the product has no sub-BOMs. Otherwise it returns one
    /// model per direct sub-BOM, carrying only its Number, with no descent into deeper levels.
    /// </summary>
    private async Task<List<ProductBomModel>> CalculateSubProductBomListModelAsync(int productId)
    {
        var productBoms = await _productBomService.CalculateSubProductBomListAsync(productId);
        if (productBoms.Count == 0)
            return null;

        var productBomListModels = new List<ProductBomModel>();
        foreach (var bom in productBoms)
        {
            var productBomListModel = new ProductBomModel
            {
                Number = bom.Number
            };
            productBomListModels.Add(productBomListModel);
        }

        return productBomListModels;
    }

    /// <summary>
    /// Depth-first walk of the BOM tree. Each child model is appended before its own children, so
    /// the list ends in pre-order. For example, A with children B and C, where B has D, gives B, D,
    /// C. The walk stops at products with no sub-BOMs.
    /// </summary>
    private async Task RecursionSubProductBomListModelAsync(List<ProductBomModel> productBomListModels, int productId)
    {
        var productBoms = await _productBomService.CalculateSubProductBomListAsync(productId);
        if (productBoms.Count == 0)
            return;

        foreach (var bom in productBoms)
        {
            var productBomListModel = new ProductBomModel
            {
                Number = bom.Number
            };
            productBomListModels.Add(productBomListModel);
            await RecursionSubProductBomListModelAsync(productBomListModels, bom.ProductId);
        }
    }


    /// <summary>
    /// formValue = "" will auto generate product number&version, usually auto Bom case;else formValue = +-SS-
    /// when find product match,will auto find productBom from category
    /// </summary>
    private async Task<int> AutoCreateProductBomAsync(int parentProductId,
        ProductCategoryBom parentProductCategoryBom, string formValue)
    {
        // A non-empty formValue is first tried as an existing product number. The first branch
        // runs when none matches, including when formValue is empty.
        var product = await _productService.GetProductByProductNoAsync(formValue);
        if (product is null)
        {
            var parentProduct = await _productService.GetEntityByIdAsync(parentProductId);
            var productCategory = await _productCategoryService.GetEntityByIdAsync(parentProductCategoryBom
                .ProductCategoryId);
            var productAttributes = await _productCategoryAttributeService.GetListByProductCategoryIdAsync(productCategory
                .Id);
            ProductBom selectProductBom = null;
            var productCategoryBoms = await _categoryBomService.GetListAsync(productCategory.Id);
            // Only the first BOM definition of the target category is considered. When the
            // category has none, no existing BOM is looked up and the sub-BOM insert below is
            // skipped.
            var sub_productCategoryBom = productCategoryBoms.FirstOrDefault();
            if (sub_productCategoryBom != null)
            {
                var productBomListModels = new List<ProductBomModel>();
                await RecursionSubProductBomListModelAsync(productBomListModels, parentProduct.Id);
                // Searches the parent's flattened BOM tree for a model whose CategoryBomId equals
                // the definition's ProductCategoryId. That CategoryBomId is then used as a
                // ProductBom id for the fetch.
                var productBomListModel =
                    productBomListModels.Find(pb => pb.CategoryBomId == sub_productCategoryBom.ProductCategoryId);
                if (productBomListModel != null)
                {
                    selectProductBom = await _productBomService.GetEntityByIdAsync(productBomListModel.CategoryBomId);
                }
            }

            // With no product number given, existing products of the category and brand are
            // checked for reuse before a new one is created.
            if (string.IsNullOrEmpty(formValue))
            {
                //Find the product match return product for reuse
                var productList = await _productService.GetListAsync2(productCategory.Id, parentProduct.BrandId,
                    sub_productCategoryBom?.Id ?? 0, selectProductBom);
                var subAttributeValuesFromParents =
                    await GetSubAttributeValueFromParentAsync(parentProduct.Id, productAttributes);
                var productAttributeValues = subAttributeValuesFromParents.ToList();
                if (productList.Count > 0)
                {
                    var productAttributeRecords = (await _productAttributeRecordService.GetListByProductIdsAsync(productList
                        .Select(p => p.Id).ToArray())).ToList();
                    foreach (var item in productList)
                    {
                        // A candidate is accepted only if it has a record with the same attribute
                        // id and an equal value for every value inherited from the parent. With no
                        // inherited values, allow stays true, so every candidate passes.
                        var allow = true;
                        var skuValues = productAttributeRecords.FindAll(pav => pav.ProductId == item.Id).ToList();
                        foreach (var productAttributeValue in productAttributeValues)
                        {
                            var attributeRecord =
                                skuValues.Find(pav => pav.ProductAttributeId == productAttributeValue.ProductAttributeId);
                            allow = allow && attributeRecord != null &&
                                    string.Equals(attributeRecord.Value, productAttributeValue.Value);
                        }

                        // The loop has no break, so a later match replaces an earlier one. With
                        // candidates P1 and P2 both matching, P2 is reused.
                        if (allow)
                        {
                            product = item;
                        }
                    }
                }
            }

            // Reached when no number matched and no candidate was reused. The number is generated
            // from the category prefix only when auto-numbering is on and formValue is empty;
            // otherwise formValue is used as given.
            if (product is null)
            {
                product = new Product()
                {
                    Gid = default,
                    ProductNo = productCategory.AutoProductNoEnabled && string.IsNullOrEmpty(formValue)
                        ? await _productService.GenerateNewProductNoAsync(productCategory.ProductNoPre + "-")
                        : formValue,
                    ProductCategoryId = productCategory.Id,
                    BrandId = parentProduct.BrandId,
                    Published = true,
                    Deleted = false,
                    DisplayOrder = 20,
                    ModifiedUtc = DateTime.UtcNow,
                    CreatedUtc = DateTime.UtcNow
                };
                //insert product
                await _productService.InsertAsync(product);
                //insert subBom
                if (selectProductBom != null && sub_productCategoryBom != null && selectProductBom.ProductId > 0)
                {
                    // Links the found sub-product under the newly inserted product with number 1.
                    // The key is the sub-BOM category's SystemName.
                    var productBomModel = new ProductBom()
                    {
                        Key = await _productCategoryService
                            .GetEntityByIdAsync(sub_productCategoryBom.ProductCategoryId)
                            .GetAsync(m => m.SystemName),
                        ProductId = selectProductBom.ProductId,
                        ProductCategoryBomId = sub_productCategoryBom.Id,
                        ParentProductId = product.Id,
                        Number = 1
                    };
                    await _productBomService.InsertOrUpdateAsync(productBomModel);
                }

                //insert attribute values
                var productAttributeRecords = (await _productAttributeRecordService.GetListByProductIdAsync(product.Id))
                    .ToList();
                // For each category attribute, an upsert runs on the inserted product with the
                // value already stored under that key, or null when no record exists for it.
                foreach (var item in productAttributes)
                {
                    var sourceValue = productAttributeRecords.Find(pav => pav.Key.Equals(item.Key))?.Value;
                    await _productAttributeRecordService.InsertOrUpdateAttributeRecordAsync(product.Id, item.Key,
                        sourceValue);
                }
            }
        }
        else
        {
            //auto match parentbom,reuse bom
            var parentProduct = await _productService.GetEntityByIdAsync(parentProductId);
            // The product with number formValue exists. The same sub-BOM lookup runs, and any
            // match is linked under that existing product.
            var productCategory = await _productCategoryService.GetEntityByIdAsync(parentProductCategoryBom
                .ProductCategoryId);
            var productAttributes = await _productCategoryAttributeService.GetListByProductCategoryIdAsync(productCategory
                .Id);
            ProductBom selectProductBom = null;
            var productCategoryBoms = await _categoryBomService.GetListAsync(productCategory.Id);
            var sub_productCategoryBom = productCategoryBoms.FirstOrDefault();
            if (sub_productCategoryBom != null)
            {
                var productBomListModels = new List<ProductBomModel>();
                await RecursionSubProductBomListModelAsync(productBomListModels, parentProduct.Id);
                var productBomListModel =
                    productBomListModels.Find(pb => pb.CategoryBomId == sub_productCategoryBom.ProductCategoryId);
                if (productBomListModel != null)
                {
                    selectProductBom = await _productBomService.GetEntityByIdAsync(productBomListModel.CategoryBomId);
                }
            }

            if (selectProductBom != null && sub_productCategoryBom != null && selectProductBom.ProductId > 0)
            {
                var productBomModel = new ProductBom()
                {
                    Key = await _productCategoryService
                        .GetEntityByIdAsync(sub_productCategoryBom.ProductCategoryId)
                        .GetAsync(m => m.SystemName),
                    ProductId = selectProductBom.ProductId,
                    ProductCategoryBomId = sub_productCategoryBom.Id,
                    ParentProductId = product.Id,
                    Number = 1
                };
                await _productBomService.InsertOrUpdateAsync(productBomModel);
            }

            //insert attribute values
            var productAttributeRecords = (await _productAttributeRecordService.GetListByProductIdAsync(product.Id))
                .ToList();
            // Re-upserts each category attribute on the existing product with its current value,
            // or null for keys it has no record for.
            foreach (var item in productAttributes)
            {
                var sourceValue = productAttributeRecords.Find(pav => pav.Key.Equals(item.Key))?.Value;
                await _productAttributeRecordService.InsertOrUpdateAttributeRecordAsync(product.Id, item.Key,
                    sourceValue);
            }
        }

        // The id of the matched, reused or newly inserted product.
        return product.Id;
    }

    /// <summary>
    /// Maps each sub-product attribute to the parent's record whose ProductAttributeId equals the
    /// attribute's SourceProductAttributeId. Attributes with no such parent record are left out, so
    /// the result can be shorter than subProductAttributes and follows its order.
    /// </summary>
    private async Task<IList<ProductAttributeRecord>> GetSubAttributeValueFromParentAsync(int parentProductId,
        IList<ProductCategoryAttribute> subProductAttributes)
    {
        var subProductAttributeValues = new List<ProductAttributeRecord>();
        var parentAttributeValues = (await _productAttributeRecordService.GetListAsync(parentProductId)).ToList();
        foreach (var productAttribute in subProductAttributes)
        {
            var parentAttributeValue =
                parentAttributeValues.Find(pav => pav.ProductAttributeId == productAttribute.SourceProductAttributeId);
            if (parentAttributeValue != null) subProductAttributeValues.Add(parentAttributeValue);
        }

        return subProductAttributeValues;
    }


    private async Task<Product> AutoCreateBomProductAsync(Product parentProduct,
        BomFormModel bom, List<BomFormModel> bomFormModels, bool isCustomerProduct = false)
    {
        //If there are other types, they should be written like this.Create a new Product
        var productCategoryBom = await _categoryBomService.GetEntityByIdAsync(bom.ProductCategoryBomId);
        var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId);
        var productCategoryAttributes = await _productCategoryAttributeService.GetListAsync(productCategoryBom
            .ProductCategoryId);
        var productCategoryBoms = await _categoryBomService.GetListAsync(productCategoryBom.ProductCategoryId);
        // Attribute sources are the parent plus every product found by
        // CalculateSubProductBomListAsync with the true flag. The switch below makes the new
        // product before any records are written to it.
        var productIds = new List<int> {parentProduct.Id};
        var productBoms = (await _productBomService.CalculateSubProductBomListAsync(parentProduct.Id, true)).ToList();
        if (productBoms.Count > 0)
        {
            productIds.AddRange(productBoms.Select(bp => bp.ProductId));
        }

        var productAttributeRecords = (await _productAttributeRecordService.GetListByProductIdsAsync(productIds.ToArray()))
            .ToList();
        // The target category's SystemName picks how the product number is built. "carton",
        // "adhesivelabel", "warranty" and "manual" build it from parent attributes; any other name
        // gets a generated number.
        var newProduct = productCategory.SystemName switch
        {
            "carton" => await AutoCreateCartonAsync(parentProduct, bom, bomFormModels),
            "adhesivelabel" => await AutoCreateAdhesiveLabelAsync(parentProduct, bom, bomFormModels),
            "warranty" => await AutoCreateWarrantyAsync(parentProduct, bom, bomFormModels),
            "manual" => await AutoCreateManualAsync(parentProduct, bom, bomFormModels),
            _ => await AutoCreateProductAsync(parentProduct, bom, bomFormModels)
        };
        // Each attribute of the new category copies the first source record whose
        // ProductAttributeId equals the attribute's SourceProductAttributeId. The value and the
        // chosen value id are kept; attributes with no source record stay unset.
        foreach (var attribute in productCategoryAttributes)
        {
            var productAttributeValue = productAttributeRecords.Find(par => par.ProductAttributeId
                                                                            == attribute.SourceProductAttributeId);
            if (productAttributeValue != null)
            {
                var inputValue = productAttributeValue.Value;
                var productCategoryAttributeValueId = productAttributeValue.ProductCategoryAttributeValueId;
                await _productAttributeRecordService.InsertOrUpdateAttributeRecordAsync(newProduct.Id, attribute.Key,
                    inputValue, productCategoryAttributeValueId);
            }
        }
        // For each BOM definition of the new product's category, a parent sub-BOM whose Key equals
        // that category's SystemName is linked with the same product and Number. Definitions with
        // no such sub-BOM are skipped.
        foreach (var bom_item in productCategoryBoms)
        {
            var bom_SystemName =
                (await _productCategoryService.GetEntityByIdAsync(bom_item.ProductCategoryId)).SystemName;
            var bom_productbom =
                productBoms.Find(pb => pb.Key.Equals(bom_SystemName));
            if (bom_productbom != null)
            {
                await _productBomService.InsertOrUpdateProductBomAsync(newProduct.Id, bom_item.Id,
                    bom_productbom.ProductId, bom_productbom.Number);
            }
        }

        // Marks the new product so the update writes its field records, after the attributes and
        // BOM links exist.
        newProduct.UpdateFieldRecord = true;
        await _productService.UpdateAsync(newProduct);

        return newProduct;
    }

    private async Task<Product> AutoCreateCartonAsync(Product parentProduct,
        BomFormModel bom, List<BomFormModel> bomFormModels)
    {
        var productCategoryBom = await _categoryBomService.GetEntityByIdAsync(bom.ProductCategoryBomId);
        var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId);
        // Field records are read with a second argument of 0. The shell configuration comes from
        // them, while version and model come from attribute records.
        var productFieldRecords = (await _productFieldRecordService.GetListAsync(parentProduct.Id, 0)).ToList();
        var productAttributeRecords = (await _productAttributeRecordService.GetListAsync(parentProduct.Id)).ToList();
        var brand = await _brandService.GetEntityByIdAsync(parentProduct.BrandId);
        var cartonVersion = productAttributeRecords.Find(pav => pav.Key.Equals("product_carton_version"))?.Value;
        var brandName = CommonHelper.RemoveSpaces(brand.BrandName);
        var shellConfig = productFieldRecords.Find(pav => pav.Key.Equals("shellconfig"))?.Value;
        var modelNumber = CommonHelper.RemoveSpaces(productAttributeRecords
            .Find(pav => pav.Key.Equals("product_model"))?.Value).Replace(" ", "");
        var productNo = productCategory.ProductNoPre + "-";
        // A parent without a product_carton_version record takes the brand path with an empty
        // version. For example, prefix "CT", version "General" and shell config "S1" give
        // "CT-General-S1". Version "V2", brand "Acme" and model "M100" give "CT-Acme-V2-S1-M100".
        productNo += "General".Equals(cartonVersion)
            ? cartonVersion + "-" + shellConfig
            : brandName + "-" + cartonVersion + "-" + shellConfig + "-" + modelNumber;
        // The product number, category and parent's brand are passed to
        // InsertOrUpdateProductAsync, and the returned product is what the BOM slot is linked to.
        var product =
            await _productService.InsertOrUpdateProductAsync(productNo, productCategory.Id, brand.Id);
        return product;
    }


    /// <summary>
    /// Same inputs as the carton creator, except the version comes from the
    /// product_adhesive_label_version attribute.
    /// </summary>
    private async Task<Product> AutoCreateAdhesiveLabelAsync(Product parentProduct,
        BomFormModel bom, List<BomFormModel> bomFormModels)
    {
        var productCategoryBom = await _categoryBomService.GetEntityByIdAsync(bom.ProductCategoryBomId);
        var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId);
        var productFieldRecords = (await _productFieldRecordService.GetListAsync(parentProduct.Id, 0)).ToList();
        var productAttributeRecords = (await _productAttributeRecordService.GetListAsync(parentProduct.Id)).ToList();
        var brand = await _brandService.GetEntityByIdAsync(parentProduct.BrandId);
        var adhesiveLabelVersion =
            productAttributeRecords.Find(pav => pav.Key.Equals("product_adhesive_label_version"))?.Value;
        var brandName = CommonHelper.RemoveSpaces(brand.BrandName);
        var shellConfig = productFieldRecords.Find(pav => pav.Key.Equals("shellconfig"))?.Value;
        var modelNumber = CommonHelper.RemoveSpaces(productAttributeRecords
            .Find(pav => pav.Key.Equals("product_model"))?.Value).Replace(" ", "");
        var productNo = productCategory.ProductNoPre + "-";
        // Same rule as the carton number, keyed on product_adhesive_label_version. A missing
        // record takes the brand path with an empty version.
        productNo += "General".Equals(adhesiveLabelVersion)
            ? adhesiveLabelVersion + "-" + shellConfig
            : brandName + "-" + adhesiveLabelVersion + "-" + shellConfig + "-" + modelNumber;
        var product =
            await _productService.InsertOrUpdateProductAsync(productNo, productCategory.Id, brand.Id);
        return product;
    }

    private async Task<Product> AutoCreateWarrantyAsync(Product parentProduct,
        BomFormModel bom, List<BomFormModel> bomFormModels)
    {
        var productCategoryBom = await _categoryBomService.GetEntityByIdAsync(bom.ProductCategoryBomId);
        var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId);
        var productAttributeRecords = (await _productAttributeRecordService.GetListAsync(parentProduct.Id)).ToList();
        var brand = await _brandService.GetEntityByIdAsync(parentProduct.BrandId);
        // Versions in this list give a brand-neutral number. For example, prefix "WR" and version
        // "Q1" give "WR-General-Q1", while version "X9" with brand "Acme" gives "WR-Acme-X9".
        var general_warranty = new[]
        {
            "M1", "M2", "Q1", "Q2", "EFB1", "EFB2", "AGM1", "AGM2"
        };
        var warrantyVersion = productAttributeRecords.Find(pav => pav.Key.Equals("product_warranty_version"))
            ?.Value;
        var brandName = CommonHelper.RemoveSpaces(brand.BrandName);
        var productNo = productCategory.ProductNoPre + "-";
        // A missing warranty version record makes Contains false, so the number takes the brand
        // path with an empty version, e.g. "WR-Acme-".
        productNo += general_warranty.Contains(warrantyVersion) ? "General" + "-" + warrantyVersion :
            brandName + "-" + warrantyVersion;
        var product =
            await _productService.InsertOrUpdateProductAsync(productNo, productCategory.Id, brand.Id);
        return product;
    }

    /// <summary>
    /// Same rule as the warranty number, keyed on the product_manual_version attribute. A listed
    /// version gives "&lt;prefix&gt;-General-&lt;version&gt;", and anything else gives
    /// "&lt;prefix&gt;-&lt;brand&gt;-&lt;version&gt;".
    /// </summary>
    private async Task<Product> AutoCreateManualAsync(Product parentProduct,
        BomFormModel bom, List<BomFormModel> bomFormModels)
    {
        var productCategoryBom = await _categoryBomService.GetEntityByIdAsync(bom.ProductCategoryBomId);
        var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId);
        var productAttributeRecords = (await _productAttributeRecordService.GetListAsync(parentProduct.Id)).ToList();
        var brand = await _brandService.GetEntityByIdAsync(parentProduct.BrandId);
        var general_manual = new[]
        {
            "M1", "M2", "Q1", "Q2", "EFB1", "EFB2", "AGM1", "AGM2"
        };
        var manualVersion = productAttributeRecords.Find(pav => pav.Key.Equals("product_manual_version"))
            ?.Value;
        var brandName = CommonHelper.RemoveSpaces(brand.BrandName);
        var productNo = productCategory.ProductNoPre + "-";
        productNo += general_manual.Contains(manualVersion) ? "General" + "-" + manualVersion :
            brandName + "-" + manualVersion;
        var product =
            await _productService.InsertOrUpdateProductAsync(productNo, productCategory.Id, brand.Id);
        return product;
    }

    //AutoProductNo is Allowed
    private async Task<Product> AutoCreateProductAsync(Product parentProduct,
        BomFormModel bom, List<BomFormModel> bomFormModels)
    {
        var productCategoryBom = await _categoryBomService.GetEntityByIdAsync(bom.ProductCategoryBomId);
        var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId);
        // The parent's brand id is used only when the target category has BrandEnable set;
        // otherwise the product is saved with brand id 0.
        var brandId = productCategory.BrandEnable
            ? await _brandService.GetEntityByIdAsync(parentProduct.BrandId)
                .GetAsync(m => m.Id)
            : 0;
        // Unlike the other creators, the number is generated from the category prefix alone and
        // ignores parent attributes.
        var productNo = await _productService.GenerateNewProductNoAsync(productCategory.ProductNoPre + "-");
        var product = await _productService.InsertOrUpdateProductAsync(productNo, productCategory.Id, brandId);
        return product;
    }

    #endregion
}
