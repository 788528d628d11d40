/*
 * Builds the same display rows as the production-product overload, but from a page of purchase
 * products, sharing the injected services and category settings. Each purchase product drives
 * lookups of its product, its order product and all order product records, which fill the fixed,
 * display-field, pallet and weight columns. Sales quantity comes from the purchase quantity, and
 * no in-stock column is added. Unlike the other overload there is no early return, so an empty
 * page still gets an empty DataSource and its paging details loaded.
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
using Ellevik.Services.Contracts;
using Ellevik.Services.Media;
using Ellevik.Services.Orders;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core.Utility;
using Ellevik.Core.Domain.Purchases;
using System.Runtime.CompilerServices;

namespace Ellevik.Api.Factories
{
    /// <summary>
    ///     产品分类字段工厂实现
    /// </summary>
    public partial class ProductDisplayFieldFactory
    {
        #region 工厂方法

        /// <summary>
        /// Overload chosen by the IPagedList&lt;PurchaseProduct&gt; argument; merge and forExcel
        /// act as in the production overload.
        /// </summary>
        public async Task<ProductDisplayFieldPagedListModel> GetProductDisplayFieldPagedListModelAsync(
            IPagedList<PurchaseProduct> purchaseProductList,
            ProductDisplayFieldPagedListModel model,
            ProductDisplayFieldType productDisplayFieldType,
            bool merge = false,
            bool forExcel = false)
        {
            var paraModel = await _iProductCategoryFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);

            var productDisplayFields =
                await _iProductDisplayFieldService.GetListAsync(model.ProductCategoryId, productDisplayFieldType);

            var list = new List<Dictionary<string, object>>();
            foreach (var purchaseProduct in purchaseProductList)
            {
                var product = await _iProductService.GetEntityByIdAsync(purchaseProduct.ProductId);

                var orderProduct = await _iOrderProductService.GetEntityByIdAsync(purchaseProduct.OrderProductId);
                // All records for the order product, fetched as one page of size int.MaxValue,
                // supply the display-field and upbattery values.
                var orderProductRecords =
                    (await _iOrderProductRecordService.GetPagedListAsync(orderProduct.Id, 0, int.MaxValue)).ToList();

                var valuePairs = new Dictionary<string, object>
                {
                    { "id", purchaseProduct.Id }
                };
                // Non-merged rows get the contract batch by going from order product to order to
                // contract.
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

                foreach (var item in productDisplayFields)
                {
                    string text;
                    // Excel export resolves these three path-valued fields to a picture's alt text
                    // by file name, keeping the path text when no picture matches.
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

                    // Keys already present keep their earlier value, since Add would throw on a
                    // duplicate key.
                    if (!valuePairs.ContainsKey(item.Key))
                        valuePairs.Add(item.Key, text);
                }

                var palletType =
                    await _iProductAttributeValueService.GetEntityByIdAsync(orderProduct.PalletTypeId);
                // The default text reaches ToPlaceHolderString only when a pallet type is found;
                // otherwise the column is null.
                valuePairs.Add("palletType",
                    palletType?.Name.ToPlaceHolderString("无托盘"));
                valuePairs.Add("palletSize", orderProduct.PalletSize);
                valuePairs.Add("palletQuantity", orderProduct.PalletQuantity);
                valuePairs.Add("palletNo", orderProduct.PalletNo);
                valuePairs.Add("palletDescription", orderProduct.PalletDescription);

                if (paraModel.WeightEnable)
                    valuePairs.Add("weight", orderProduct.Weight);

                // Category ids 1, 14 and 37 with weight enabled add the weight of the product
                // named by the upbattery record, or 0 when no product is found.
                if (paraModel.WeightEnable && model.ProductCategoryId is 1 or 14 or 37)
                {
                    var upBatteryId = orderProductRecords.Find(opr => opr.Key.Equals("upbattery"))?.Value;
                    var upProduct = await _iProductService.GetProductByProductNoAsync(upBatteryId);
                    valuePairs.Add("upBatteryWeight", upProduct?.Weight ?? 0m);
                }

                if (paraModel.NetWeightEnable)
                    valuePairs.Add("netWeight", orderProduct.NetWeight);

                // Stock is fixed at 0. The purchase quantity is reformatted with G29 and parsed
                // back to drop trailing zeros, e.g. 8.000 becomes 8.
                valuePairs.Add("stockQuantity", 0);
                valuePairs.Add("salesQuantity", decimal.Parse(purchaseProduct.Quantity.ToString("G29")));

                list.Add(valuePairs);
            }

            // The built rows replace DataSource, and the paging details come from the purchase
            // list.
            model.DataSource = list;
            model.LoadPagedList(purchaseProductList);
            return model;
        }

        #endregion
    }
}
