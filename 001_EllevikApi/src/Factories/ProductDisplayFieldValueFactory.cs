/*
 * Keeps a per-product set of display values in step with a category's display fields, and clears
 * those values for a product and its BOM sub products. PrepareProductDisplayFieldValueListAsync
 * compares each product's stored value count with the field count. For any product that differs it
 * calls CreateProductDisplayFieldValueAsync to rebuild that product, then reloads the list once.
 * CreateProductDisplayFieldValueAsync deletes a product's old values and writes one value per
 * field. Each value comes from an attribute record of the product or a sub product, or from the
 * product number on a BOM entry. ClearAttributeValueAsync walks the BOM tree depth first and
 * deletes sub product values before the product's own.
 */
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Products;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories
{
    public partial class ProductDisplayFieldValueFactory : IProductDisplayFieldValueFactory
    {
        #region Fields

        private readonly IProductDisplayFieldValueService _productDisplayFieldValueService;
        private readonly IProductService _productService;
        private readonly IProductDisplayFieldService _productDisplayFieldService;
        /// <summary>
        /// Reads attribute records for a whole list of product ids, so a product and its sub
        /// products are searched together.
        /// </summary>
        private readonly IProductAttributeRecordService _productAttributeValueService;
        private readonly IProductBomService _productBomService;

        #endregion

        #region Ctor

        public ProductDisplayFieldValueFactory(IProductDisplayFieldValueService productDisplayFieldValueService,
            IProductService productService,
            IProductDisplayFieldService productDisplayFieldService,
            IProductAttributeRecordService productAttributeValueService,
            IProductBomService productBomService)
        {
            _productDisplayFieldValueService = productDisplayFieldValueService;
            _productService = productService;
            _productDisplayFieldService = productDisplayFieldService;
            _productAttributeValueService = productAttributeValueService;
            _productBomService = productBomService;
        }

        #endregion

        #region Methods

        public virtual async Task<IList<ProductDisplayFieldValue>> PrepareProductDisplayFieldValueListAsync(int categoryId,
            int[] productIds, ProductDisplayFieldType productDisplayFieldType)
        {
            // The field count for the requested categoryId decides which products are rebuilt. The
            // rebuild itself reads fields for each product's own ProductCategoryId.
            var productDisplayFields = await _productDisplayFieldService.GetListAsync(categoryId, productDisplayFieldType);

            var productDisplayFieldValues = (await _productDisplayFieldValueService.GetListAsync(productIds)).ToList();

            // Stays true until any product is rebuilt. False means the values loaded above are
            // stale and must be read again.
            var IsCreate = true;

            foreach (var productId in productIds)
            {
                var productDisplayFieldValueCount =
                    productDisplayFieldValues.FindAll(cpav => cpav.ProductId == productId).Count;

                // A mismatch in either direction triggers a rebuild. Example: with 5 fields and 3
                // stored values for product 7, product 7 is rebuilt; with 5 and 5 it is left as it
                // is.
                if (productDisplayFieldValueCount != productDisplayFields.Count)
                {
                    await CreateProductDisplayFieldValueAsync(productId, productDisplayFieldType);
                    IsCreate = false;
                }
            }

            if (!IsCreate)
            {
                // A single reload after the loop covers every rebuilt product, so there is no
                // re-read per product.
                productDisplayFieldValues = (await _productDisplayFieldValueService.GetListAsync(productIds)).ToList();
            }

            return productDisplayFieldValues;
        }

        public virtual async Task CreateProductDisplayFieldValueAsync(int productId, ProductDisplayFieldType productDisplayFieldType)
        {
            // Removes the rows GetClearListAsync returns for this product before every field is
            // written again below.
            var productDisplayFieldValueList = await _productDisplayFieldValueService.GetClearListAsync(productId);
            await _productDisplayFieldValueService.DeleteAsync(productDisplayFieldValueList);

            var product = await _productService.GetEntityByIdAsync(productId);

            var productDisplayFields = await _productDisplayFieldService.GetListAsync(product.ProductCategoryId, productDisplayFieldType);

            // Lookups cover the product and its sub products, so a field can take its value from a
            // sub product; sourceProductId records which product supplied it.
            var productIds = await _productService.GetProductAndSubIdListAsync(productId);
            var productAttributeValues = (await _productAttributeValueService.GetListByProductIdsAsync(productIds)).ToList();

            foreach (var productDisplayField in productDisplayFields)
            {
                var productAttributeValue = "";
                var sourceProductId = 0;
                // For attribute fields, the first record in the loaded list with a matching
                // ProductAttributeId wins. With no match the value is null and sourceProductId is
                // 0.
                if (productDisplayField.ProductAttributeId > 0)
                {
                    var productAttributeValue2 =
                        productAttributeValues.Find(pav => pav.ProductAttributeId == productDisplayField.ProductAttributeId);
                    productAttributeValue = productAttributeValue2?.Value;
                    sourceProductId = productAttributeValue2?.ProductId ?? 0;
                }

                // BOM fields apply only when no attribute id is set. The value is the ProductNo of
                // the product on this product's BOM entry for that category BOM id, or empty when
                // that product is not found. A field with neither id set is written with an empty
                // value and source 0.
                if ((productDisplayField.ProductAttributeId == 0) &&
                    (productDisplayField.ProductCategoryBomId > 0))
                {
                    var productBom =
                        await _productBomService.GetProductBomByCategoryBomIdAsync(productDisplayField.ProductCategoryBomId,
                            productId);
                    sourceProductId = productBom?.ProductId ?? 0;
                    productAttributeValue = (await _productService.GetEntityByIdAsync(sourceProductId))?.ProductNo ?? "";
                }

                // One insert-or-update per display field, passing the product, the product that
                // supplied the value, the field's BOM and attribute ids, and the value.
                await _productDisplayFieldValueService.InsertOrUpdateAttributeAsync(productId, sourceProductId, productDisplayField.ProductCategoryBomId, productDisplayField.ProductAttributeId, productAttributeValue);
            }
        }

        public virtual async Task ClearAttributeValueAsync(int productId)
        {
            // Sub products are cleared first, then the product's own values below.
            await ClearProductBomAttributeValueAsync(productId);

            var productDisplayFieldValueList = await _productDisplayFieldValueService.GetClearListAsync(productId);
            await _productDisplayFieldValueService.DeleteAsync(productDisplayFieldValueList);
        }

        private async Task ClearProductBomAttributeValueAsync(int productId)
        {
            // Recursion stops at a product whose sub BOM list is empty. Example: if A has sub B
            // and B has sub C, this call for A clears C, then B, and ClearAttributeValueAsync then
            // clears A.
            var productBomList = await _productBomService.CalculateSubProductBomListAsync(productId);

            if (!productBomList.Any())
                return;

            foreach (var productBom in productBomList)
            {
                await ClearProductBomAttributeValueAsync(productBom.ProductId);

                var productDisplayFieldValueList = await _productDisplayFieldValueService.GetClearListAsync(productBom.ProductId);
                await _productDisplayFieldValueService.DeleteAsync(productDisplayFieldValueList);
            }
        }

        #endregion
    }
}
