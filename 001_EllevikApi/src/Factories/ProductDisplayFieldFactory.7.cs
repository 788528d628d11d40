/*
 * Turns a page of production products into table rows for display or Excel export, where each row
 * is a dictionary from column key to value. For every item the method loads its product, its order
 * product and all of that order product's records. It then adds fixed columns, one column per
 * display field configured for the category and type, pallet and weight columns, and quantities.
 * Category settings from the product category factory decide which optional columns appear. The
 * rows become the model's data source, and the paging details are loaded from the input list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Brands;
using Ellevik.Services.Contracts;
using Ellevik.Services.Media;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core.Utility;
using Ellevik.Core.Domain.PM;

namespace Ellevik.Api.Factories
{
    /// <summary>
    ///     产品分类字段工厂实现
    /// </summary>
    public partial class ProductDisplayFieldFactory : IProductDisplayFieldFactory
    {
        #region 声明字段

        /// <summary>
        /// Services set once by the constructor and read by both overloads of the row builder,
        /// which live in separate partial files.
        /// </summary>
        private readonly IBrandService _iBrandService;
        private readonly IContractService _iContractService;
        private readonly IOrderProductAttributeValueService _iOrderProductAttributeValueService;
        private readonly IOrderProductBomService _iOrderProductBomService;
        private readonly IOrderProductRecordService _iOrderProductRecordService;
        private readonly IOrderProductService _iOrderProductService;
        private readonly IOrderService _iOrderService;
        private readonly IPictureService _iPictureService;
        private readonly IProductAttributeValueService _iProductAttributeValueService;
        private readonly IProductCategoryFactory _iProductCategoryFactory;
        private readonly IProductDisplayFieldService _iProductDisplayFieldService;
        private readonly IProductService _iProductService;

        #endregion 声明字段

        #region 构造函数

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="productService"></param>
        /// <param name="iPictureService"></param>
        /// <param name="orderService"></param>
        /// <param name="contractService"></param>
        /// <param name="orderProductAttributeValueService"></param>
        /// <param name="orderProductBomService"></param>
        /// <param name="orderProductService"></param>
        /// <param name="orderProductRecordService"></param>
        /// <param name="productAttributeValueService"></param>
        /// <param name="productDisplayFieldService"></param>
        /// <param name="brandService"></param>
        /// <param name="productCategoryFactory"></param>
        public ProductDisplayFieldFactory(
            IProductService productService,
            IPictureService iPictureService,
            IOrderService orderService,
            IContractService contractService,
            IOrderProductAttributeValueService orderProductAttributeValueService,
            IOrderProductBomService orderProductBomService,
            IOrderProductService orderProductService,
            IOrderProductRecordService orderProductRecordService,
            IProductAttributeValueService productAttributeValueService,
            IProductDisplayFieldService productDisplayFieldService,
            IBrandService brandService,
            IProductCategoryFactory productCategoryFactory)
        {
            _iProductDisplayFieldService = productDisplayFieldService;
            _iProductAttributeValueService = productAttributeValueService;
            _iOrderProductBomService = orderProductBomService;
            _iOrderProductRecordService = orderProductRecordService;
            _iOrderProductAttributeValueService = orderProductAttributeValueService;
            _iOrderProductService = orderProductService;
            _iContractService = contractService;
            _iOrderService = orderService;
            _iPictureService = iPictureService;
            _iProductService = productService;
            _iBrandService = brandService;
            _iProductCategoryFactory = productCategoryFactory;
        }

        #endregion 构造函数

        /// <summary>
        /// Fills model.DataSource with one row per production product and returns the same model
        /// instance. merge drops the contract batch column, and forExcel swaps some path-valued
        /// fields for picture alt text.
        /// </summary>
        public async Task<ProductDisplayFieldPagedListModel> GetProductDisplayFieldPagedListModelAsync(
            IPagedList<ProductionProduct> productionProductList,
            ProductDisplayFieldPagedListModel model,
            Core.Domain.Products.ProductDisplayFieldType productDisplayFieldType,
            bool merge = false,
            bool forExcel = false)
        {
            // An empty page returns the model untouched, so neither DataSource nor paging details
            // are set.
            if (productionProductList.Count == 0)
                return model;

            var productIds = productionProductList.Select(p => p.ProductId).ToArray();
            var orderProductIds = productionProductList.Select(op => op.OrderProductId).ToArray();
            // Category settings flags (product name, brand, weight, net weight) gate the optional
            // columns for every row.
            var paraModel = await _iProductCategoryFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);

            // Display fields for this category and type define the dynamic columns; each field's
            // Key is both the column key and the record key looked up per row.
            var productDisplayFields =
                await _iProductDisplayFieldService.GetListAsync(model.ProductCategoryId, productDisplayFieldType);
            var orderProductAttributeValues =
                (await _iOrderProductAttributeValueService.GetListAsync(orderProductIds)).ToList();
            var orderProductBoms = (await _iOrderProductBomService.GetListAsync(orderProductIds)).ToList();

            var list = new List<Dictionary<string, object>>();
            foreach (var productionProduct in productionProductList)
            {
                var product = await _iProductService.GetEntityByIdAsync(productionProduct.ProductId);

                var orderProduct = await _iOrderProductService.GetEntityByIdAsync(productionProduct.OrderProductId);
                // Page index 0 with page size int.MaxValue fetches every record of the order
                // product in one list, so the per-field Find calls below search all of them.
                var orderProductRecords =
                    (await _iOrderProductRecordService.GetPagedListAsync(orderProduct.Id, 0, int.MaxValue)).ToList();

                // Rows are dictionaries keyed by column name, and Add throws on a repeated key, so
                // fixed columns and display-field keys share one key space.
                var valuePairs = new Dictionary<string, object>
                {
                    { "id", productionProduct.Id }
                };
                // Order and contract are looked up only when rows are not merged; a merged row has
                // no contractBatch key.
                if (merge == false)
                {
                    var order = await _iOrderService.GetEntityByIdAsync(orderProduct.OrderId);
                    valuePairs.Add("contractBatch", await _iContractService.GetEntityByIdAsync(order.ContractId)
                        .GetAsync(m => m.ContractBatch));
                }

                valuePairs.Add("productNo", product.ProductNo);
                if (paraModel.ProductNameEnable)
                    valuePairs.Add("productName", product.ProductName);

                if (paraModel.BrandEnable)
                {
                    var brand = await _iBrandService.GetEntityByIdAsync(product.BrandId);
                    valuePairs.Add("brandName", brand?.BrandName);
                }

                // One column per configured display field, filled from the order product record
                // with the same key; when no record matches, the ?. chain short-circuits and the
                // value is null.
                foreach (var item in productDisplayFields)
                {
                    string text;
                    // For Excel export these three keys hold a file path, and only its file name
                    // is used to find a stored picture. For example, a value ending in
                    // folder/red.png searches for red.png. If the picture is found its alt text
                    // replaces the path; otherwise the path text is kept.
                    if (forExcel && (item.Key.Equals("product_pole_direction") ||
                                     item.Key.Equals("product_category_attribute_10") ||
                                     item.Key.Equals(
                                         "product_category_attribute_121"))) //注意：action-button-excel的foreach部分
                    {
                        text = orderProductRecords.Find(m => m.Key.Equals(item.Key))?.Value.ToPlaceHolderString();
                        var path = Path.GetFileName(text);
                        var picture =
                            await _iPictureService.GetPictureByFilenameAsync(path);
                        if (picture != null)
                            text = picture.AltAttribute;
                    }
                    else
                    {
                        text = orderProductRecords.Find(m => m.Key.Equals(item.Key))?.Value.ToPlaceHolderString();
                    }

                    // A display field whose key is already present, such as id or productNo, is
                    // skipped, so the fixed value set earlier wins.
                    if (!valuePairs.ContainsKey(item.Key))
                        valuePairs.Add(item.Key, text);
                }

                // The default text reaches ToPlaceHolderString only when a pallet type is found;
                // if none is found the ?. chain short-circuits and the column is null.
                var palletType =
                    await _iProductAttributeValueService.GetEntityByIdAsync(orderProduct.PalletTypeId);
                valuePairs.Add("palletType",
                    palletType?.Name.ToPlaceHolderString("无托盘"));
                valuePairs.Add("palletSize", orderProduct.PalletSize);
                valuePairs.Add("palletQuantity", orderProduct.PalletQuantity);
                valuePairs.Add("palletNo", orderProduct.PalletNo);
                valuePairs.Add("palletDescription", orderProduct.PalletDescription);

                if (paraModel.WeightEnable)
                    valuePairs.Add("weight", orderProduct.Weight);

                // Only for category ids 1, 14 and 37 with weight enabled: the upbattery record's
                // value is used as a product number, and that product's weight is added, or 0 when
                // the lookup returns no product.
                if (paraModel.WeightEnable && model.ProductCategoryId is 1 or 14 or 37)
                {
                    var upBatteryId = orderProductRecords.Find(opr => opr.Key.Equals("upbattery"))?.Value;
                    var upProduct = await _iProductService.GetProductByProductNoAsync(upBatteryId);
                    valuePairs.Add("upBatteryWeight", upProduct?.Weight ?? 0m);
                }

                if (paraModel.NetWeightEnable)
                    valuePairs.Add("netWeight", orderProduct.NetWeight);

                // stockQuantity is always 0 here. G29 formatting drops trailing zeros before
                // parsing back, e.g. 12.500 becomes "12.5" and then 12.5, so the stored decimal
                // carries no trailing zeros.
                valuePairs.Add("stockQuantity", 0);
                valuePairs.Add("salesQuantity", decimal.Parse(productionProduct.SalesQuantity.ToString("G29")));
                // In-stock quantity is stored as text with at most two decimals, e.g. 3.456
                // becomes "3.46" and 5 becomes "5".
                valuePairs.Add("inStockQuantity", productionProduct.InStockQuantity.ToString("#0.##"));

                list.Add(valuePairs);
            }

            // The built rows replace DataSource, and paging details are loaded from the same paged
            // list the rows came from.
            model.DataSource = list;
            model.LoadPagedList(productionProductList);
            return model;
        }
    }
}
