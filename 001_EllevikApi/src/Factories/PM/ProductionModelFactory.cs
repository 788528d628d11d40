/*
 * Turns sales orders into production records, fills detail and summary view models for them, and
 * writes them into Excel templates. CreateProductionAsync expands an Executing order into one
 * Production per self-produced production type, with rows drawn from the order products, plate
 * records or BOM entries. The start methods then move a Waitting production to Processing: the
 * semi-finished one expands BOM children recursively into sibling productions of the same order,
 * and the raw-material one raises a purchase. The Completed methods check stock, lock it per row
 * and mark the production Completed. The model methods gather contract, order, weight and
 * display-field data, and the export methods copy an xlsx template into ~/files/download and
 * return its site-relative path. All persistent state lives behind the injected services; the
 * class keeps only readonly references to them.
 */
using Ellevik.Api.Factories.Products;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.PM;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.PM;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Core.Domain.Stores;
using Ellevik.Core.Domain.Warehouses;
using Ellevik.Core.Utility;
using Ellevik.Data;
using Ellevik.Services;
using Ellevik.Services.Account;
using Ellevik.Services.Auth;
using Ellevik.Services.Contracts;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;
using Ellevik.Services.Orders;
using Ellevik.Services.PM;
using Ellevik.Services.Products;
using Ellevik.Services.Purchases;
using Ellevik.Services.Stores;
using Ellevik.Services.Warehouses;
using Microsoft.AspNetCore.Mvc;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace Ellevik.Api.Factories.PM
{
    /// <summary>
    /// Implements IProductionModelFactory. No call here caches results between calls, so every
    /// method reloads the entities it needs through the services.
    /// </summary>
    public class ProductionModelFactory : IProductionModelFactory
    {
        #region fileds

        /// <summary>
        /// Dependencies are set once in the constructor and only read afterwards; every field is
        /// readonly.
        /// </summary>
        private readonly IAuthService _authService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IContractService _contractService;
        private readonly IOrderService _orderService;
        private readonly IOrderProductService _orderProductService; 
        private readonly IPictureMappingService _pictureMappingService;
        private readonly IProductionService _productionService;
        private readonly IProductionProductService _productionProductService;
        private readonly IProductCategoryBomService _productCategoryBomService;
        private readonly IProductBomService _productBomService;
        private readonly IProductService _productService;
        private readonly IPurchaseService _purchaseService;
        private readonly IPurchaseProductService _purchaseProductService;
        private readonly IPictureService _pictureService;
        private readonly IOrderProductRecordService _orderProductRecordService;
        private readonly IProductionTypeService _productionTypeService;
        private readonly IUserinfoService _userinfoService;
        private readonly IStoreService _storeService;
        private readonly IWarehouseProductService _warehouseProductService;
        private readonly ILocalizationService _localizationService;
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        private readonly IProductDisplayFieldFactory _productDisplayFieldFactory;
        private readonly IProductCategoryModelFactory _productCategoryModelFactory;

        #endregion

        #region cotr
        /// <summary>
        /// Copies each injected service into its field. The parameter categoryBomService is the one
        /// stored as _productCategoryBomService.
        /// </summary>
        public ProductionModelFactory(IAuthService authService,
             IProductCategoryService productCategoryService,
            IContractService contractService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            IPictureMappingService pictureMappingService,
            IProductionService productionService,
            IProductionProductService productionProductService,
            IProductCategoryBomService categoryBomService,
            IProductBomService productBomService,
            IProductService productService,
            IPurchaseService purchaseService,
            IPurchaseProductService purchaseProductService,
            IPictureService pictureService,
            IOrderProductRecordService orderProductRecordService,
            IProductionTypeService productionTypeService,
            IUserinfoService userinfoService,
            IStoreService storeService,
            IWarehouseProductService warehouseProductService,
            ILocalizationService localizationService,
            IStoreContext storeContext,
            IWorkContext workContext,
            IProductDisplayFieldFactory productDisplayFieldFactory,
            IProductCategoryModelFactory productCategoryModelFactory)
        {
            this._authService = authService;
            this._productCategoryService = productCategoryService;
            this._contractService = contractService;
            _orderService = orderService;
            this._orderProductService = orderProductService;
            this._pictureMappingService = pictureMappingService;
            this._productionService = productionService;
            this._productionProductService = productionProductService;
            this._productCategoryBomService = categoryBomService;
            this._productBomService = productBomService;
            this._productService = productService;
            this._purchaseService = purchaseService;
            this._purchaseProductService = purchaseProductService;
            this._pictureService = pictureService;
            this._orderProductRecordService = orderProductRecordService;
            this._productionTypeService = productionTypeService;
            this._userinfoService = userinfoService;
            this._storeService = storeService;
            this._warehouseProductService = warehouseProductService;
            this._localizationService = localizationService;
            this._storeContext = storeContext;
            this._workContext = workContext;
            this._productDisplayFieldFactory = productDisplayFieldFactory;
            this._productCategoryModelFactory = productCategoryModelFactory;
        }
        #endregion

        /// <summary>
        /// Runs the single-order overload for each order in turn, awaiting each one before starting
        /// the next so their inserts and status updates do not interleave. An empty list returns
        /// true straight away, and so does a full one once every order has run, whatever each
        /// single call returned. orderList must not be null, because Any() is called on it
        /// directly.
        /// </summary>
        public async Task<bool> CreateProductionAsync(IList<Order> orderList)
        {
            if (!orderList.Any()) return true;

            var result = true;
            foreach (var order in orderList)
            {
                await CreateProductionAsync(order);
            }
            return result;
        }

        /// <summary>
        /// For each production type of the order's category that has SelfProduction set, inserts a
        /// Waitting Production and then inserts its ProductionProduct rows as one batch. When a
        /// type yields no rows, its production is deleted again, so that type leaves no record for
        /// the order. Returns true once the loop ends, including when no type is self-produced.
        /// </summary>
        public async Task<bool> CreateProductionAsync(Order order)
        {
            // Only Executing orders produce anything. Any other status returns false without
            // writing.
            if (order.OrderStatus != OrderStatus.Executing) return false;
            // The order products are loaded once and reused for every production type in the loop
            // below.
            var orderProductList = await _orderProductService.GetListByOrderIdAsync(order.Id);

            // The types are listed by the order's category. Each type carries its own
            // ProductCategoryId and CategoryBomId, and these decide which branch below builds its
            // rows.
            var productionTypeList = await _productionTypeService.GetListAsync(order.ProductCategoryId);

            // Every production created here gets StoreId 1. The detail model later compares this
            // StoreId with a gift purchase's StoreId.
            int assoStoreId = 1;

            #region 生产团支

            foreach (var productionType in productionTypeList)
            {
                // A type without SelfProduction is skipped entirely: it gets no production, no
                // rows and no status change.
                if (productionType.SelfProduction)
                {
                    // The description is copied from the order's contract, which is fetched again
                    // for every type. The result is dereferenced directly, so the contract must
                    // exist.
                    var production = new Production()
                    {
                        Gid = Guid.NewGuid(),
                        ContractId = order.ContractId,
                        OrderId = order.Id,
                        ProductionTypeId = productionType.Id,
                        ProductCategoryId = productionType.ProductCategoryId,
                        ProductionStatus = ProductionStatus.Waitting,
                        StoreId = assoStoreId,
                        Description = (await _contractService.GetEntityByIdAsync(order.ContractId)).Description,
                        CreatedUtc = DateTime.UtcNow,
                    };

                    // The production type whose Id is 3 gets an empty description instead of the
                    // contract's.
                    if (productionType.Id == 3)
                    {
                        production.Description = "";
                    }

                    // The production is inserted before its rows are built. Every row takes
                    // production.Id, and the same object is deleted below if it ends up with no
                    // rows.
                    await _productionService.InsertAsync(production);

                    // 生产产品表
                    var productionProductList = new List<ProductionProduct>();

                    // Each order product adds at most two rows in the category-13 branch and at
                    // most one in the other branch. Rows for the same product within this
                    // production are merged, not repeated.
                    foreach (var op in orderProductList)
                    {
                        // The key/value records of the order product are read for each order
                        // product and each type. Only the category-13 branch uses them.
                        var orderProductRecords =
                            (await _orderProductRecordService.GetPagedListAsync(op.Id)).ToList();
                        // productId stays 0 when nothing is found for this order product. In the
                        // BOM branch that 0 is what the skip test further down checks.
                        int productId = 0;
                        var salesQuantity = new decimal();

                        // For category 13 the products come from four record values instead of a
                        // BOM: a product number and a count for each of the two plates. Each plate
                        // adds op.SalesQuantity × count × 6. For example, an order product of 5
                        // with a count of 2 gives 60 for that plate.
                        if (productionType.ProductCategoryId == 13 && orderProductRecords != null) //正负板按1套=6页来算
                        {

                            // Find returns null when a key is absent, and ?.Value then yields
                            // null. A missing count leads to a failed parse and no row for that
                            // plate.
                            var product_positive_plate = orderProductRecords.Find(opr => opr.Key.Equals("product_positive_plate"))?.Value;
                            var product_positive_plate_number = orderProductRecords.Find(opr => opr.Key.Equals("product_positive_plate_number"))?.Value;
                            var product_negative_plate = orderProductRecords.Find(opr => opr.Key.Equals("product_negative_plate"))?.Value;
                            var product_negative_plate_number = orderProductRecords.Find(opr => opr.Key.Equals("product_negative_plate_number"))?.Value;

                            var positiveProduct = await _productService.GetProductByProductNoAsync(product_positive_plate);
                            // When the count is missing or cannot be parsed, TryParse leaves
                            // ppResult at 0, so the > 0 test adds no positive-plate row. The same
                            // applies to a parsed count of zero or less.
                            decimal.TryParse(product_positive_plate_number, out var ppResult);
                            if (positiveProduct != null && ppResult > 0)
                            {
                                productId = positiveProduct.Id;
                                salesQuantity = op.SalesQuantity * ppResult * 6;

                                // Rows are keyed by production and product. When a later order
                                // product names the same plate, its quantity is added to the first
                                // row, which keeps the first order product's OrderProductId.
                                var existingPositiveProduct = productionProductList.Find(pd => pd.ProductionId == production.Id && pd.ProductId == productId);
                                if (existingPositiveProduct == null)

                                {

                                    existingPositiveProduct = new ProductionProduct

                                    {

                                        ProductionId = production.Id,

                                        ProductId = productId,

                                        OrderProductId = op.Id,

                                        SalesQuantity = salesQuantity,

                                    };

                                    productionProductList.Add(existingPositiveProduct);

                                }

                                else

                                {

                                    existingPositiveProduct.SalesQuantity += salesQuantity;  // 正确的累加逻辑

                                }

                            }

                            // The negative plate follows the same rules. If it names the same
                            // product as the positive plate, both quantities add into one row.
                            var negativeProduct = await _productService.GetProductByProductNoAsync(product_negative_plate);
                            decimal.TryParse(product_negative_plate_number, out var npResult);
                            if (negativeProduct != null && npResult > 0)
                            {
                                productId = negativeProduct.Id;
                                salesQuantity = op.SalesQuantity * npResult*6;
                                // 检查 productionProductList 是否已经包含 productId
                                var existingNegativeProduct = productionProductList.Find(pd => pd.ProductionId == production.Id && pd.ProductId == productId);
                                if (existingNegativeProduct == null)

                                {

                                    existingNegativeProduct = new ProductionProduct

                                    {

                                        ProductionId = production.Id,

                                        ProductId = productId,

                                        OrderProductId = op.Id,

                                        SalesQuantity = salesQuantity,

                                    };

                                    productionProductList.Add(existingNegativeProduct);

                                }

                                else

                                {

                                    existingNegativeProduct.SalesQuantity += salesQuantity;  // 正确的累加逻辑

                                }
                            }
                        }

                        #region 在每个类区中添加对应的产品，例如，对于胶条，添加两个SKU
                        else
                        { 
                            // With a CategoryBomId, the row is the BOM component in that slot for
                            // the order product. Its quantity is op.SalesQuantity × the BOM
                            // Number; for example, 4 units with a Number of 2 give 8 of the
                            // component.
                            if (productionType.CategoryBomId > 0)
                            {
                                // The BOM entry is looked up by the type's slot and the ordered
                                // product. When there is no entry, productId stays 0 and the order
                                // product contributes nothing to this type.
                                var specificProductBom = await _productBomService.GetProductBomByCategoryBomIdAsync(productionType.CategoryBomId, op.ProductId);
                                if (specificProductBom != null)
                                {
                                    productId = specificProductBom.ProductId;
                                    salesQuantity = op.SalesQuantity * specificProductBom.Number;
                                }
                            }
                            else
                            {
                                // With no CategoryBomId (0 or less), the ordered product itself is
                                // produced in the ordered quantity.
                                productId = op.ProductId;
                                salesQuantity = op.SalesQuantity;
                            }

                            // An order product without a BOM entry for the type's slot adds no row.
                            if (productId == 0) continue;

                            // This uses the same merge rule as the plate branch: a product already
                            // in this production's list gets the new quantity added to its
                            // existing row.
                            var productionProduct = productionProductList.Find(pd => pd.ProductionId == production.Id && pd.ProductId == productId);
                            if (productionProduct == null)
                            {
                                productionProduct = new ProductionProduct
                                {
                                    ProductionId = production.Id,
                                    ProductId = productId,
                                    OrderProductId = op.Id,
                                    SalesQuantity = salesQuantity
                                };
                                productionProductList.Add(productionProduct);
                            }
                            else
                            {
                                productionProduct.SalesQuantity += salesQuantity;
                            }


                        }
                    }

                    // All rows for the type go in one batch insert, even when the list is empty.
                    // The empty case is then handled by deleting the production.
                    await _productionProductService.InsertAsync(productionProductList);
                    if (productionProductList.Count == 0)
                    {
                        await _productionService.DeleteAsync(production);
                    }

                    // When a self-produced type has the order's own category, the order moves to
                    // ProductionPlan and is saved. This also happens when that type's production
                    // was just deleted for having no rows. The status test ran only on entry, so
                    // the change does not stop the later types in the loop.
                    if (productionType.ProductCategoryId == order.ProductCategoryId)
                    {
                        order.OrderStatus = OrderStatus.ProductionPlan;
                        await _orderService.UpdateAsync(order);
                    }
                    #endregion
                }
            }

            #endregion

            return true;
        }

        /// <summary>
        /// Removes, in one batch call, every production that GetListAsync returns for the order id.
        /// </summary>
        public async Task DeleteProductionByOrderIdAsync(int orderId)
        {
            var productionList = await _productionService.GetListAsync(orderId);
            await _productionService.DeleteAsync(productionList);
        }

        /// <summary>
        /// Builds the column definitions for the production list grid: seven columns with localized
        /// headers, added in display order. The caller's model instance is filled and returned.
        /// </summary>
        public virtual async Task<ProductionListPreModel> PrepareProductionListPreModelAsync(int productCategoryId, ProductionListPreModel productionListPreModel)
        {
            await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategoryId);

            var productCategoryBomList = await _productCategoryBomService.GetListAsync(productCategoryId);

            var tableOptions = new List<TableOptionsModel>();

            // Field is the key the grid reads from each row, Header is the localized caption, and
            // FieldType tells the grid how to render the value ("text", "date" or "boole").
            tableOptions.Add(new TableOptionsModel
            {
                Field = "contractBatch",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.contractBatch"),
                FieldType = "text"
            });

            tableOptions.Add(new TableOptionsModel
            {
                Field = "productionType",
                Header = await _localizationService.GetResourceAsync("pm.production.fields.productionType"),
                FieldType = "text"
            });
            
            tableOptions.Add(new TableOptionsModel
            {
                Field = "createdTime",
                Header = await _localizationService.GetResourceAsync("pm.production.fields.createdtime"),
                FieldType = "date"
            });

            tableOptions.Add(new TableOptionsModel
            {
                Field = "planCompletionTime",
                Header = await _localizationService.GetResourceAsync("pm.production.planCompletiontime"),
                FieldType = "date"
            });

            tableOptions.Add(new TableOptionsModel
            {
                Field = "completionTime",
                Header = await _localizationService.GetResourceAsync("pm.production.completiontime"),
                FieldType = "date"
            });

            tableOptions.Add(new TableOptionsModel
            {
                Field = "tag",
                Header = await _localizationService.GetResourceAsync("pm.production.tag"),
                FieldType = "boole"
            });

            tableOptions.Add(new TableOptionsModel
            {
                Field = "productionStatusText",
                Header = await _localizationService.GetResourceAsync("pm.production.productionstatustext"),
                FieldType = "text"
            });

            // Any HeaderData already on the passed model is replaced, not merged.
            productionListPreModel.HeaderData = tableOptions;

            return productionListPreModel;
        }

        #region Purchase

        /// <summary>
        /// Fills a detail model from the production, its order, contract and category. It adds
        /// product rows through the display-field factory, appends stock and quantity columns, sums
        /// up-battery weight, adds a gift table for categories 1, 14 and 37, and finally attaches
        /// pictures. forExcel drops the stock column and turns off the fourth factory flag. The
        /// Excel export relies on that flag and on the column order built here.
        /// </summary>
        public async Task<ProductionDetailModel> PrepareProductionDetailModelAsync(ProductionDetailModel model, Production production, bool forExcel = false)
        {
            // model.StoreId is the current store's id, not production.StoreId; the export reads
            // production.StoreId itself.
            var currentStore = await _storeContext.GetCurrentStoreAsync();
            var productCategory = await _productCategoryService.GetEntityByIdAsync(production.ProductCategoryId);
            var order = await _orderService.GetEntityByIdAsync(production.OrderId);
            // order, contract, the category and the contract's salesperson are dereferenced
            // without checks, so all of them must exist.
            var contract = await _contractService.GetEntityByIdAsync(order.ContractId);
            // The "N" format writes the Gid as 32 hex digits without hyphens.
            model.Gid = production.Gid.ToString("N");
            model.StoreId = currentStore.Id;
            model.SystemName = productCategory.SystemName;
            model.ProductCategoryName = await _localizationService.GetLocalizedAsync(productCategory, x => x.Name, returnDefaultValueIfNotFound: true);
            model.ContractNo = contract.ContractNo;
            model.ContractBatch = contract.ContractBatch;
            model.SalesName = (await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId)).Realname;
            // The order's planned date is converted with ToLocalTime directly, while the
            // production's planned and completion times go through the CommonHelper conversion.
            model.OrderPlannedCompletionDate = order.PlannedCompletionDateUtc.ToLocalTime();
            model.PlannedCompletionDate = CommonHelper.UtcDateTimeToToLocalTime(production.PlannedCompletionUtcTime);
            model.CompletionDate = CommonHelper.UtcDateTimeToToLocalTime(production.CompletionUtcTime);
            model.ProductionStatusId = production.ProductionStatusId;
            // The status text is the enum value's description as returned by EnumUti.
            model.ProductionStatusText = EnumUti.GetDescription((Enum)production.ProductionStatus);
            model.Description = production.Description;
            model.CreatedDate = production.CreatedUtc.ToLocalTime();

            var productDisplayFieldPagedListModel = new ProductDisplayFieldPagedListModel()
            {
                Page = 1,
                ProductCategoryId = production.ProductCategoryId
            };
            var productionProductList = await _productionProductService.GetPagedListAsync(production.Id);
            // The last flag is true only for categories 1 and 14; category 37, which gets the gift
            // table and weight totals below, passes false.
            model.ProductionProductListHead = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(production.ProductCategoryId, ProductDisplayFieldType.ProductionProduct,
                false, false, false, production.ProductCategoryId == 1 || production.ProductCategoryId == 14);
            #region 针对非已完工的生产单，显示当前产品的库存数量
            // The two calls differ only in the fourth argument: true on screen and false for
            // Excel. The summary method passes its value in this position as filterStockNumber =
            // !forExcel.
            if (!forExcel)
            {
                //库存数量
                model.ProductionProductList = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(productDisplayFieldPagedListModel, productionProductList, ProductDisplayFieldType.ProductionProduct, true, forExcel);
            }
            else
            {
                //库存数量
                model.ProductionProductList = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(productDisplayFieldPagedListModel, productionProductList, ProductDisplayFieldType.ProductionProduct, false, forExcel);
            }

            // The stock column is added only for screen views of productions that are not
            // Completed. It comes after the factory's columns and before salesQuantity.
            if (production.ProductionStatus != ProductionStatus.Completed && !forExcel)
            {
                model.ProductionProductListHead.Add(new TableOptionsModel
                {
                    Field = "stockQuantity",
                    Header = await _localizationService.GetResourceAsync("warehouses.warehouse.fields.StockQuantity"),
                    FieldType = "text",
                    Width = "100px"
                });
            }

            #endregion

            // Up-battery weight sums, over the rows, the Weight of the product named by the row's
            // "upbattery" record times the row's SalesQuantity. For example, a weight of 2.5 and
            // 40 units add 100. Rows whose record names no product add nothing.
            decimal upBatteryTotalWeight = 0;
            foreach (var item in productionProductList)
            {
                var upbatteryKeyValue = await _orderProductRecordService.GetValueAsync(item.OrderProductId, "upbattery");
                var upbatteryProduct = await _productService.GetProductByProductNoAsync(upbatteryKeyValue);
                if (upbatteryProduct != null)
                {
                    upBatteryTotalWeight += upbatteryProduct.Weight * item.SalesQuantity;
                }

            }

            // salesQuantity is always the last detail column. The Excel export writes
            // TotalQuantity into the last column on that basis.
            model.ProductionProductListHead.Add(new TableOptionsModel
            {
                Field = "salesQuantity",
                Header = await _localizationService.GetResourceAsync("productions.production.fields.salesQuantity"),
                FieldType = "text",
                Width = "100px"
            });

            // Gross and net weights are copied from the order, not summed from the rows; only the
            // up-battery weight is computed here.
            model.OrderTotalWeight = order.OrderTotalWeight; 
            model.UpBatteryTotalWeight = upBatteryTotalWeight;
            model.OrderTotalNetWeight = order.OrderTotalNetWeight;
            // TotalQuantity sums the stored rows, independent of how the display factory shapes
            // them.
            model.TotalQuantity = productionProductList.Sum(pp => pp.SalesQuantity);

            #region 正常产品的组合产品（赠品、木架包材）
            // Only these three categories show the gift table; the Excel export uses the same
            // three ids for its weight columns.
            if (production.ProductCategoryId == 1 || production.ProductCategoryId == 14 || production.ProductCategoryId == 37)
            {
                // Orders on the same contract are listed ascending, and the first one in the Gift
                // category is used.
                var orderList = (await _orderService.GetListByContractIdAsync(order.ContractId, "asc"))?.ToList();
                var purchaseGiftOrder = orderList?.Find(o => o.ProductCategoryId == Convert.ToInt32(ELLEVIKProductCategory.Gift));
                if (purchaseGiftOrder != null)
                {
                    var purchaseList = await _purchaseService.GetListAsync(purchaseGiftOrder.Id);
                    // Among that order's purchases, the first one in the Gift category is shown,
                    // but only when its StoreId matches the production's.
                    var giftPurchase = purchaseList.ToList().Find(p => p.ProductCategoryId == Convert.ToInt32(ELLEVIKProductCategory.Gift));
                    if (giftPurchase != null && giftPurchase.StoreId == production.StoreId)
                    {
                        var giftProductDisplayFieldPagedListModel = new ProductDisplayFieldPagedListModel()
                        {
                            Page = 1,
                            ProductCategoryId = giftPurchase.ProductCategoryId
                        };
                        var giftPurchaseProductList = await _purchaseProductService.GetPagedListAsync(giftPurchase.Id);
                        // The gift table uses the purchase-product field set. It gets a stock
                        // column under the same rule as the main table and ends with
                        // purchaseQuantity.
                        model.GiftProductListHead = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(giftPurchase.ProductCategoryId, ProductDisplayFieldType.PurchaseProduct);
                        #region 针对非已完工的生产单，显示当前产品的库存数量
                        if (production.ProductionStatus != ProductionStatus.Completed && !forExcel)
                        {
                            model.GiftProductListHead.Add(new TableOptionsModel
                            {
                                Field = "stockQuantity",
                                Header = await _localizationService.GetResourceAsync("warehouses.warehouse.fields.StockQuantity"),
                                FieldType = "text",
                                Width = "100px"
                            });
                        }

                        model.GiftProductListHead.Add(new TableOptionsModel
                        {
                            Field = "purchaseQuantity",
                            Header = await _localizationService.GetResourceAsync("productions.production.fields.purchaseQuantity"),
                            FieldType = "text",
                            Width = "100px"
                        });


                        #endregion
                            //库存数量
                        model.GiftProductList = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(giftProductDisplayFieldPagedListModel, giftPurchaseProductList, ProductDisplayFieldType.PurchaseProduct, true, false);
                    }
                }
            } 
            #endregion

            #region 图片列表
            // Pictures are attached last; they need only the production, not the other data.
            await PreparePictureListAsync(model, production);
            #endregion

            return model;
        }



        /// <summary>
        /// Builds one summary over several productions. The rows come from the caller, and
        /// productionIds feed only the header data: contract batches, company name and weight
        /// totals. model.ProductCategoryId must be set before the call, because it selects the
        /// category and the display fields.
        /// </summary>
        public async Task<ProductionSummaryDetailModel> PrepareProductionSummaryDetailModelAsync(ProductionSummaryDetailModel model,
            int[] productionIds, IList<ProductionProduct> productionProductList, bool forExcel = false, bool merge = false)
        {
            var currentStore = await _storeContext.GetCurrentStoreAsync();
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();
            var productCategory = await _productCategoryService.GetEntityByIdAsync(model.ProductCategoryId);
            model.StoreId = currentStore.Id;
            model.SystemName = productCategory.SystemName;
            model.ProductCategoryName = productCategory.Name;
            // QuantityTotal is summed before the merge below, which adds later rows' quantities
            // into earlier row objects of this same list.
            model.QuantityTotal = productionProductList.Sum(pp => pp.SalesQuantity);

            string contractBatchs = "";
            int storeId = 0;
            decimal orderTotalWeight = 0;
            decimal orderTotalNetWeight = 0;
            // Missing productions are skipped. The store comes from the first production found,
            // and each production adds its contract batch plus a comma and its order's two
            // weights. For example, batches A1 and B2 build "A1,B2,", which is trimmed to "A1,B2"
            // further down.
            foreach (var productionId in productionIds)
            {
                var production = await _productionService.GetEntityByIdAsync(productionId);
                if (production == null) continue;

                if (storeId == 0)
                {
                    storeId = production.StoreId;
                }

                contractBatchs += (await _contractService.GetEntityByIdAsync(production.ContractId)).ContractBatch + ",";

                var order = await _orderService.GetEntityByIdAsync(production.OrderId);
                orderTotalWeight += order.OrderTotalWeight;
                orderTotalNetWeight += order.OrderTotalNetWeight;
            }
            // When no production was found, storeId is still 0. The null-conditional then gives a
            // null CompanyName if the lookup returns no store.
            model.CompanyName = (await _storeService.GetStoreByIdAsync(storeId))?.CompanyName;
            model.ContractBatchs = contractBatchs.TrimEnd(',');
            model.OrderTotalWeight = orderTotalWeight; 
            model.OrderTotalNetWeight = orderTotalNetWeight;
            model.PreparedByRealname = currentUserinfo.Realname;
            // CreatedDate is today's local date as yyyy-MM-dd, not any production's creation date.
            model.CreatedDate = DateTime.Now.ToString("yyyy-MM-dd");

            // Offset 0 with a page size of int.MaxValue puts every row on one page.
            var productionProductPagedList = new PagedList<ProductionProduct>(productionProductList, 0, int.MaxValue);
            #region 上电池重量
            decimal upBatteryTotalWeight = 0;
            foreach (var item in productionProductList)
            {
                // Same weighting as in the detail model, taken over the rows passed in,
                // before the merge below adds later rows into the first ones.
                var upbatteryKeyValue = await _orderProductRecordService.GetValueAsync(item.OrderProductId, "upbattery");
                var upbatteryProduct = await _productService.GetProductByProductNoAsync(upbatteryKeyValue);
                if (upbatteryProduct != null)
                {
                    upBatteryTotalWeight += upbatteryProduct.Weight * item.SalesQuantity;
                }

            }

            model.UpBatteryTotalWeight = upBatteryTotalWeight;
            #endregion

            #region 合并重复产品
            // Merging folds rows with the same ProductId into the first occurrence, across
            // productions. For example, rows (P7, 10), (P9, 3), (P7, 5) become (P7, 15), (P9, 3).
            // The additions change the caller's row objects, and the kept row retains its own
            // ProductionId and OrderProductId.
            if (merge)
            {
                var mergeProductionProductList = new List<ProductionProduct>();
                foreach (var productionProduct in productionProductList)
                {
                    if (mergeProductionProductList.Find(p => p.ProductId == productionProduct.ProductId) == null)
                    {
                        mergeProductionProductList.Add(productionProduct);
                    }
                    else
                    {
                        mergeProductionProductList.Find(p => p.ProductId == productionProduct.ProductId).SalesQuantity += productionProduct.SalesQuantity;
                    }
                }
                // The merged list replaces the page built above, so only the displayed list is
                // merged.
                productionProductPagedList = new PagedList<ProductionProduct>(mergeProductionProductList, 0, int.MaxValue);
            }

            #endregion

            //产品显示字段
            var productDisplayFieldPagedListModel = new ProductDisplayFieldPagedListModel()
            {
                Page = 1,
                ProductCategoryId = productCategory.Id
            };
            //汇总单通过是否上电池重量判断
            model.ProductionProductListHead = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(productCategory.Id, ProductDisplayFieldType.ProductionProduct,
                false, false, !merge, true);
            // As in the detail model, salesQuantity is appended as the last column.
            model.ProductionProductListHead.Add(new TableOptionsModel
            {
                Field = "salesQuantity",
                Header = await _localizationService.GetResourceAsync("productions.production.fields.salesquantity"),
                FieldType = "text",
                Width = "100px"
            });

            #region 列表
            //是否需要过滤
            //库存数量
            var filterStockNumber = !forExcel;
            // merge is passed on to the factory, which receives the already merged page.
            model.ProductionProductList = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(
                productDisplayFieldPagedListModel, productionProductPagedList, ProductDisplayFieldType.ProductionProduct,
                filterStockNumber, forExcel, merge);
            #endregion

            return model;
        }

        /// <summary>
        /// Starts a Waitting semi-finished production. It stores the plan date, sets Processing,
        /// asks the production service for one production per distinct category in the category's
        /// BOM list, and expands every row's BOM children recursively into those productions. The
        /// new rows go in as one batch, and then productions of those categories that still have no
        /// rows are deleted.
        /// </summary>
        public async Task SemiFinishedProductProductionAsync(int productionId, DateTime planCompletedDate)
        {

            var production = await _productionService.GetEntityByIdAsync(productionId);
            // Missing productions and any status other than Waitting return silently, so a
            // repeated call does not expand twice.
            if (production == null || production.ProductionStatus != ProductionStatus.Waitting) return;

            // planCompletedDate is stored as given, without conversion, into
            // PlannedCompletionUtcTime.
            production.PlannedCompletionUtcTime = planCompletedDate;
            production.ProductionStatus = ProductionStatus.Processing;
            await _productionService.UpdateAsync(production);

            //获取产品分类的BOM列表
            var categoryBomList = await _productCategoryBomService.GetListAsync(production.ProductCategoryId);
            // Distinct ensures that each child category is passed to InsertAsync once per call,
            // even when several BOM slots share a category.
            var categoryIds = categoryBomList.Select(cb => cb.ProductCategoryId).Distinct().ToArray();

            //创建对应分类的生产记录
            foreach (var categoryId in categoryIds)
            {
                await _productionService.InsertAsync(production.OrderId, categoryId);
            }


            var productionProducts = (await _productionProductService.GetListAsync(production.Id)).ToList();
            // All BOM links and products are loaded into memory once, so the recursion below
            // searches lists instead of querying for each child.
            var allProductBomList = (await _productBomService.GetListAsync(0)).ToList();//获取所有产品的BOM列表

            var productList = (await _productService.GetPagedListAsync(0)).ToList();
            // This list holds every production of the order in those categories, including ones
            // created by earlier calls. The recursion assigns each child to the first production
            // whose category matches the child product's.
            var productionList = (await _productionService.GetListAsync(production.OrderId, categoryIds)).ToList();//获取当前订单同类别的生产记录
            // The pool starts empty and holds only rows created in this call. Rows already stored
            // for the target productions are not loaded, so a child product already stored there
            // gets a second row.
            var productionProductList = new List<ProductionProduct>();//new pool
            foreach (var productionProduct in productionProducts)
            {
                // The top-level rows are expanded one after another into the shared pool, so a
                // later parent adds to rows that an earlier parent created.
                await CreateProductionProductByRecursiveAsync(allProductBomList, productionList, productList, productionProductList, productionProduct);
            }

            // The pool is inserted before the cleanup loop, which decides by counting stored rows.
            await _productionProductService.InsertAsync(productionProductList);


            // Every production in productionList with no stored row, after the new pool is
            // inserted, is deleted. This covers the ones inserted above that got nothing from this
            // expansion; one filled by an earlier expansion keeps its rows.
            foreach (var production1 in productionList)
            {
                //该生产记录无生产产品记录，则直接删除生产记录
                if ((await _productionProductService.GetListAsync(production1.Id)).Count == 0)
                {
                    await _productionService.DeleteAsync(production1);
                }
            }


        }

        /// <summary>
        /// Starts a Waitting raw-material production. It sets the plan date and Processing, inserts
        /// a purchase in ToBePurchased status, sets each row's PlanQuantity to its SalesQuantity
        /// and adds one purchase product per row.
        /// </summary>
        public async Task RawMaterialProductionAsync(int productionId, DateTime planCompletedDate)
        {
            var production = await _productionService.GetEntityByIdAsync(productionId);
            if (production == null || production.ProductionStatus != ProductionStatus.Waitting) return;
            // The authenticated user must be present, since its Id becomes the purchase's
            // UserinfoId.
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();

            production.PlannedCompletionUtcTime = planCompletedDate;
            production.ProductionStatus = ProductionStatus.Processing;
            await _productionService.UpdateAsync(production);

            
            // PurchaseNo is the local time in yyMMddHHmmss form, 12 digits; two purchases created
            // in the same second get the same number.
            var purchase = new Purchase
            {
                PurchaseNo = DateTime.Now.ToString("yyMMddHHmmss"),
                UserinfoId = currentUserinfo.Id,
                OrderId = production.OrderId,
                ProductCategoryId = production.ProductCategoryId,
                PurchaseStatus = PurchaseStatus.ToBePurchased,
                CreatedUtc = DateTime.UtcNow,
            };
            // The purchase is inserted first because each purchase product takes purchase.Id.
            await _purchaseService.InsertAsync(purchase);

            var productionProductList = (await _productionProductService.GetListAsync(production.Id)).ToList();
            var purchaseProductList = new List<PurchaseProduct>();
            foreach (var productionProduct in productionProductList)
            {
                // PlanQuantity is set on the loaded rows and saved by the batch update below.
                productionProduct.PlanQuantity = productionProduct.SalesQuantity;

                purchaseProductList.Add(new PurchaseProduct
                {
                    PurchaseId = purchase.Id,
                    ProductId = productionProduct.ProductId,
                    OrderProductId = productionProduct.OrderProductId,
                    PurchaseQuantity = productionProduct.SalesQuantity
                });
            }

            // Rows are updated and purchase products inserted in two separate calls. No
            // transaction is opened in this method.
            await _productionProductService.UpdateAsync(productionProductList);
            await _purchaseProductService.InsertAsync(purchaseProductList);

        }

        /// <summary>
        /// Completes a production only if, row by row, the product's Quantity covers the row's
        /// SalesQuantity. It then calls LockStockAsync for each row, records LockQuantity and marks
        /// the production Completed with the given date. A missing production, one already
        /// Completed or beyond, or any shortage returns false before anything is written.
        /// </summary>
        public async Task<bool> CompletedFinishedProductProductionAsync(int productionId, DateTime completedDate)
        {
            var production = await _productionService.GetEntityByIdAsync(productionId);
            // The >= test counts every status ordered at or after Completed as done.
            if (production == null || production.ProductionStatus >= ProductionStatus.Completed)
                return false;
            var productionProductList = (await _productionProductService.GetListAsync(production.Id)).ToList();
            var productIds = productionProductList.Select(op => op.ProductId).ToArray();
            //获取产品的库存记录
            var productList = (await _productService.GetListAsync(productIds)).ToList();
            var isStocks = true;
            foreach (var productionProduct in productionProductList)
            {
                var product = productList.Find(p => p.Id == productionProduct.ProductId);
                if (productionProduct.SalesQuantity > product.Quantity)
                {
                    isStocks = false;
                }

            }
            // The stock check covers all rows before any lock, so a single shortage leaves every
            // row untouched.
            if (!isStocks) return false;

            //库存锁定
            foreach (var productionProduct in productionProductList)
            {
                // Each row calls LockStockAsync with its own SalesQuantity, and LockQuantity
                // records the same amount.
                await _productService.LockStockAsync(productionProduct.ProductId, productionProduct.SalesQuantity);

                productionProduct.LockQuantity = productionProduct.SalesQuantity;
            }

            await _productionProductService.UpdateAsync(productionProductList);

            // completedDate is stored as passed into CompletionUtcTime.
            production.CompletionUtcTime = completedDate;
            production.ProductionStatus = ProductionStatus.Completed;
            await _productionService.UpdateAsync(production);

            return true;
        }
        /// <summary>
        /// Same flow as the finished-product completion, except for category 13. For that category
        /// a shortage does not return false: every row's SalesQuantity is first passed to
        /// InStockAsync, and then the rows are locked and the production is completed.
        /// </summary>
        public async Task<bool> CompletedSemiFinishedProductProductionAsync(int productionId, DateTime completedDate)
        {
            var production = await _productionService.GetEntityByIdAsync(productionId);
            if (production == null || production.ProductionStatus >= ProductionStatus.Completed)
                return false;
            var productionProductList = (await _productionProductService.GetListAsync(production.Id)).ToList();
            var productIds = productionProductList.Select(op => op.ProductId).ToArray();
            //获取产品的库存记录
            var productList = (await _productService.GetListAsync(productIds)).ToList();
            var isStocks = true;
            foreach (var productionProduct in productionProductList)
            {
                var product = productList.Find(p => p.Id == productionProduct.ProductId);
                if (productionProduct.SalesQuantity > product.Quantity)
                {
                    isStocks = false;
                }
            }

            // For every other category, a shortage returns false before any write, as in the other
            // completion methods.
            if (!isStocks && production.ProductCategoryId != 13)
                return false;

            //ELLEVIKBox类别强制操作，暂时手动重置
            if (!isStocks && production.ProductCategoryId == 13)
            {
                // When category 13 falls short, InStockAsync receives the full SalesQuantity of
                // each row, including rows that already had enough. For example, rows of 10 and 4
                // pass 10 and 4, and then lock 10 and 4.
                foreach (var productionProduct in productionProductList)
                {
                    await _productService.InStockAsync(productionProduct.ProductId, productionProduct.SalesQuantity);
                }
            }

            //库存锁定
            foreach (var productionProduct in productionProductList)
            {
                await _productService.LockStockAsync(productionProduct.ProductId, productionProduct.SalesQuantity);

                productionProduct.LockQuantity = productionProduct.SalesQuantity;
            }

            await _productionProductService.UpdateAsync(productionProductList);

            production.CompletionUtcTime = completedDate;
            production.ProductionStatus = ProductionStatus.Completed;
            await _productionService.UpdateAsync(production);

            return true;
        }
        /// <summary>
        /// Identical in flow to the finished-product completion: an all-or-nothing stock check, a
        /// lock per row, and then Completed with the given date.
        /// </summary>
        public async Task<bool> CompletedRawMaterialProductionAsync(int productionId, DateTime completedDate)
        {
            var production = await _productionService.GetEntityByIdAsync(productionId);
            if (production == null || production.ProductionStatus >= ProductionStatus.Completed)
                return false;
            var productionProductList = (await _productionProductService.GetListAsync(production.Id)).ToList();
            var productIds = productionProductList.Select(op => op.ProductId).ToArray();
            //获取产品的库存记录
            var productList = (await _productService.GetListAsync(productIds)).ToList();
            var isStocks = true;
            foreach (var productionProduct in productionProductList)
            {
                var product = productList.Find(p => p.Id == productionProduct.ProductId);
                if (productionProduct.SalesQuantity > product.Quantity)
                {
                    isStocks = false;
                }
            }
            if (!isStocks) return false;

            //库存锁定
            foreach (var productionProduct in productionProductList)
            {
                await _productService.LockStockAsync(productionProduct.ProductId, productionProduct.SalesQuantity);

                productionProduct.LockQuantity = productionProduct.SalesQuantity;
            }

            await _productionProductService.UpdateAsync(productionProductList);

            production.CompletionUtcTime = completedDate;
            production.ProductionStatus = ProductionStatus.Completed;
            await _productionService.UpdateAsync(production);

            return true;
        }

        /// <summary>
        /// For each row, takes out of warehouse 1 every BOM child whose category BOM is not
        /// BasicConfig, then puts each row's product into warehouse 1. Both movements carry the
        /// order number. There is no status check, the production must exist, and the method
        /// returns true once all calls finish.
        /// </summary>
        public async Task<bool> OutAndInWarehouseAsync(int productionId)
        {
            var production = await _productionService.GetEntityByIdAsync(productionId);
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();
            var productionProductList = (await _productionProductService.GetListAsync(productionId)).ToList();
            var productIds = productionProductList.Select(pp => pp.ProductId).ToArray();
            foreach (var item in productionProductList)
            {
                // The BOM children are found by the row's product, and each child's category BOM
                // entry is fetched to read BasicConfig. That entry must exist.
                var productBomList = await _productBomService.GetListAsync(item.ProductId);
                foreach (var productBom in productBomList)
                {
                    var categoryBom = await _productCategoryBomService.GetEntityByIdAsync(productBom.ProductCategoryBomId);
                    // Children whose category BOM has BasicConfig set are not taken out of stock.
                    if (!categoryBom.BasicConfig)
                    {
                        // The quantity taken out is the BOM Number times the row's SalesQuantity;
                        // for example, 3 per unit for 20 units takes out 60.
                        var quantity = productBom.Number * item.SalesQuantity;
                        var warehouseId = 1;
                        var orderNo = (await _orderService.GetEntityByIdAsync(production.OrderId)).OrderNo;

                        await _warehouseProductService.OutStockAsync(WarehouseType.Warehouse, WarehouseOperationType.OutProduction , warehouseId, productBom.ProductId, quantity, orderNo, "");
                    }

                }

            }

            // The finished rows are put in only after every component removal has run. Each row's
            // product goes in with its SalesQuantity.
            foreach (var item in productionProductList)
            {
                var quantity = item.SalesQuantity;
                var warehouseId = 1;
                var orderNo = (await _orderService.GetEntityByIdAsync(production.OrderId)).OrderNo;
                await _warehouseProductService.InStockAsync(WarehouseType.Warehouse, WarehouseOperationType.InStock, warehouseId, item.ProductId, quantity, orderNo, "");
            }
            return true;
        }
        /// <summary>
        /// Writes one production to a copy of production.xlsx. It builds the detail model with
        /// forExcel set, widens the sheet to the header count and the row count, and writes headers
        /// to row 3 and data from row 4. It then fills the title, a two-part row 2, a totals row, a
        /// description row and a four-part footer. Returns the site-relative download path, or ""
        /// for fewer than two columns.
        /// </summary>
        public async Task<string> ExportToExcelAsync(Production production)
        {
            var model = await PrepareProductionDetailModelAsync(new ProductionDetailModel(), production, true);
            var productCategory = await _productCategoryService.GetEntityByIdAsync(production.ProductCategoryId);
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();
            // The file name joins the category name, the contract batch and the local time down to
            // hundredths of a second. Characters not allowed in file names become '_'.
            var fileName = GetFileNameForDownload($"{productCategory.Name}生产单_{(await _contractService.GetEntityByIdAsync(production.ContractId)).ContractBatch}_{DateTime.Now.ToString("yyMMddHHmmssff")}.xlsx");

            var columnLength = model.ProductionProductListHead.Count;
            // With fewer than two columns the method returns "" before any file is written.
            if (columnLength < 2) return "";
            // The factory's DataSource is cast to a list of dictionaries, one per row, keyed by
            // the same Field names as the header.
            var dataList = (List<Dictionary<string, object>>)model.ProductionProductList.DataSource; // order detail

            var filePath = CommonHelper.DefaultFileProvider.MapPath("~/files/template/production.xlsx");
            var newFilePath = CommonHelper.DefaultFileProvider.MapPath("~/files/download/" + fileName);
            // A file already at the target path is deleted before the new one is saved.
            if (System.IO.File.Exists(newFilePath))
            {
                System.IO.File.Delete(newFilePath);
            }
            var emptyVal = await _localizationService.GetResourceAsync("common.exportExcel.None");

            #region 写Excel
            using (var package = new ExcelPackage(new FileInfo(filePath)))
            {
                var sheet = package.Workbook.Worksheets[0];
                // InsertColumn adds columnLength − 2 columns at column 2, styled like column 2.
                // For example, 7 headers insert 5 columns.
                if (columnLength > 2)
                {
                    sheet.InsertColumn(2, columnLength - 2, 2);
                }

                // dataList.Count − 1 rows are inserted at row 4, styled like row 4, so n items
                // fill rows 4 to n+3 and the lines below move down with them.
                if (dataList.Count > 1)
                {
                    sheet.InsertRow(4, dataList.Count - 1, 4);
                }

                #region Table
                // Headers go into row 3, left to right, in the header list's order; the data cells
                // below use the same order.
                var col = 1;
                //Head
                foreach (var item in model.ProductionProductListHead)
                {
                    sheet.Cells[3, col].Value = item.Header;
                    col++;
                }
                //列表数据
                int row = 4;

                foreach (var item in dataList)
                {
                    col = 1;
                    foreach (var data in model.ProductionProductListHead)
                    {
                        var cell = sheet.Cells[row, col];
                        dynamic cellValue;
                        // A cell gets the localized "none" text when its key is missing, its value
                        // is null or its value prints as an empty string.
                        if (item.TryGetValue(data.Field, out object value) && !string.IsNullOrEmpty(value != null ? value.ToString() : null))
                        {
                            cellValue = value;
                        }
                        else
                        {
                            cellValue = emptyVal;
                        }

                        cell.Value = cellValue;
                        // Each data row is set to height 24; the setting is repeated for every
                        // cell of the row.
                        sheet.Row(row).Height = 24;
                        col++;
                    }
                    row++;
                }

                #endregion


                #region Insert
                sheet.Cells[1, 1].Value = $"{await _localizationService.GetLocalizedAsync(productCategory, x => x.Name, returnDefaultValueIfNotFound: true)}生产单";
                // halfLength rounds up, so 7 columns merge cells 1–4 and 5–7 of row 2, and 6
                // columns merge 1–3 and 4–6.
                int halfLength = columnLength % 2 == 0 ? columnLength / 2 : (columnLength / 2) + 1;
                sheet.Cells[2, 1, 2, halfLength].Merge = true;
                sheet.Cells[2, halfLength + 1, 2, columnLength].Merge = true;
                sheet.Cells[2, 1].Value = $"生产单位：{(await _storeService.GetStoreByIdAsync(production.StoreId))?.CompanyName}";
                sheet.Cells[2, halfLength + 1].Value = $"订单号：{(await _contractService.GetEntityByIdAsync(production.ContractId)).ContractBatch}";
                sheet.Cells[2, halfLength + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;


                // The totals row follows the data directly: with 5 items it is row 9.
                var rowNumber = dataList.Count + 4;
                // For categories 1, 14 and 37 the last four columns take the order weight, the
                // up-battery weight, the net weight and TotalQuantity, and the cells before them
                // are merged. This layout needs at least five columns. Other categories put only
                // TotalQuantity in the last column, which is the salesQuantity column.
                if (productCategory.Id == 1 || productCategory.Id == 14 || productCategory.Id == 37)
                {
                    sheet.Cells[rowNumber, 1, rowNumber, columnLength - 4].Merge = true;
                    sheet.Cells[rowNumber, columnLength - 3].Value = model.OrderTotalWeight;
                    sheet.Cells[rowNumber, columnLength - 2].Value = model.UpBatteryTotalWeight;
                    sheet.Cells[rowNumber, columnLength - 1].Value = model.OrderTotalNetWeight;
                    sheet.Cells[rowNumber, columnLength].Value = model.TotalQuantity;
                }
                else
                {
                    sheet.Cells[rowNumber, 1, rowNumber, columnLength - 1].Merge = true;
                    sheet.Cells[rowNumber, columnLength].Value = model.TotalQuantity;
                }

                // The description row comes next: columns 2 to the end are merged to hold
                // production.Description.
                rowNumber = dataList.Count + 5;
                sheet.Cells[rowNumber, 2, rowNumber, columnLength].Merge = true;
                sheet.Cells[rowNumber, 2].Value = production.Description;


                // The footer is written only with four or more columns. quarterLength is rounded
                // down, so 10 columns give groups 1–2, 3–4, 5–6 and 7–10, with the last group
                // taking the remainder.
                if (columnLength >= 4)
                {
                    int quarterLength = columnLength / 4;

                    rowNumber = dataList.Count + 6;
                    sheet.Cells[rowNumber, 1, rowNumber, quarterLength].Merge = true;
                    sheet.Cells[rowNumber, quarterLength + 1, rowNumber, quarterLength * 2].Merge = true;
                    sheet.Cells[rowNumber, quarterLength * 2 + 1, rowNumber, quarterLength * 3].Merge = true;
                    sheet.Cells[rowNumber, quarterLength * 3 + 1, rowNumber, columnLength].Merge = true;
                    sheet.Cells[rowNumber, 1].Value = $"制单人：{currentUserinfo.Realname}";
                    // The order and the contract are fetched again here. The contract must exist;
                    // the salesperson lookup uses ?. and may print empty.
                    sheet.Cells[rowNumber, quarterLength + 1].Value = $"订单预计完成：{HtmlExtensions.UtcDateTimeToString((await _orderService.GetEntityByIdAsync(production.OrderId)).PlannedCompletionDateUtc)}";
                    sheet.Cells[rowNumber, quarterLength * 2 + 1].Value = $"业务员：{(await _userinfoService.GetUserinfoByIdAsync((await _contractService.GetEntityByIdAsync(production.ContractId)).UserinfoId))?.Realname}";
                    sheet.Cells[rowNumber, quarterLength * 3 + 1].Value = $"下单日期：{HtmlExtensions.UtcDateTimeToString(production.CreatedUtc)}"; //生产单仅显示下单日期

                    sheet.Cells[rowNumber, quarterLength * 3 + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                }

                #endregion

                var minWidth = 6;
                var maxWidth = 50;
                // With fewer than five columns the minimum width is 84 / columnLength: 3 columns
                // give 28 and 4 give 21. columnLength is at least 2 here, so the division is never
                // by zero.
                if (columnLength < 5)
                {
                    minWidth = 84 / columnLength;
                }
                sheet.Cells.AutoFitColumns(minWidth, maxWidth);
                package.SaveAs(new FileInfo(newFilePath));
            }
            #endregion
            return $"/files/download/{fileName}";
        }

        /// <summary>
        /// Same sheet layout as the single export, for several productions at once. The rows are
        /// loaded by the production ids and shaped by the summary model with forExcel set and the
        /// given merge flag. The description row is left blank, and the footer is split into thirds
        /// and carries no order date or salesperson.
        /// </summary>
        public async Task<string> ExportSummarizeToExcelAsync(int productCategoryId, int[] productionIds, bool merge = false)
        {
            var productionProductList = await _productionProductService.GetListAsync(productionIds);
            var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();
            var fileName = GetFileNameForDownload($"{productCategory.Name}生产汇总单_{DateTime.Now.ToString("yyMMddHHmmss")}.xlsx");
            // The total is taken before the summary call. With merge set, that call adds later
            // rows' quantities into earlier row objects of this same list.
            var totalQuantity = productionProductList.Sum(pp => pp.SalesQuantity);

            var model = new ProductionSummaryDetailModel()
            {
                ProductCategoryId = productCategoryId
            };
            // The summary model supplies the headers, rows, weights, the contract batch list and
            // StoreId.
            model = await PrepareProductionSummaryDetailModelAsync(model, productionIds, productionProductList, true, merge);
            var columnLength = model.ProductionProductListHead.Count;
            if (columnLength < 2)
                return "";
            var dataList = (List<Dictionary<string, object>>)model.ProductionProductList.DataSource;
            var filePath = CommonHelper.DefaultFileProvider.MapPath("~/files/template/production.xlsx");
            var newFilePath = CommonHelper.DefaultFileProvider.MapPath("~/files/download/" + fileName);

            var emptyVal = await _localizationService.GetResourceAsync("common.exportExcel.None");

            #region 写Excel
            using (var package = new ExcelPackage(new FileInfo(filePath)))
            {
                var sheet = package.Workbook.Worksheets[0];
                if (columnLength > 2)
                {
                    sheet.InsertColumn(2, columnLength - 2, 2);
                }

                if (dataList.Count > 1)
                {
                    sheet.InsertRow(4, dataList.Count - 1, 4);
                }

                #region Table
                var col = 1;
                //Head
                foreach (var item in model.ProductionProductListHead)
                {
                    sheet.Cells[3, col].Value = item.Header;
                    col++;
                }
                //列表数据
                int row = 4;

                foreach (var item in dataList)
                {
                    col = 1;
                    foreach (var data in model.ProductionProductListHead)
                    {
                        var cell = sheet.Cells[row, col];
                        dynamic cellValue;
                        if (item.TryGetValue(data.Field, out object value) && !string.IsNullOrEmpty(value != null ? value.ToString() : null))
                        {
                            cellValue = value;
                        }
                        else
                        {
                            cellValue = emptyVal;
                        }
                        cell.Value = cellValue;
                        sheet.Row(row).Height = 24;
                        col++;
                    }
                    row++;
                }

                #endregion

                #region Insert
                sheet.Cells[1, 1].Value = $"{productCategory.Name}生产汇总单";
                int halfLength = columnLength % 2 == 0 ? columnLength / 2 : (columnLength / 2) + 1;
                sheet.Cells[2, 1, 2, halfLength].Merge = true;
                sheet.Cells[2, halfLength + 1, 2, columnLength].Merge = true;
                // model.StoreId is the current store's id as set by the summary method, so the
                // company shown here is the current store's.
                sheet.Cells[2, 1].Value = $"生产单位：{(await _storeService.GetStoreByIdAsync(model.StoreId))?.CompanyName}";
                // ContractBatchs is the comma-joined batch list built by the summary method.
                sheet.Cells[2, halfLength + 1].Value = $"订单号：{model.ContractBatchs}";
                sheet.Cells[2, halfLength + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;


                var rowNumber = dataList.Count + 4;
                if (productCategory.Id == 1 || productCategory.Id == 14 || productCategory.Id == 37)
                {
                    sheet.Cells[rowNumber, 1, rowNumber, columnLength - 4].Merge = true;
                    sheet.Cells[rowNumber, columnLength - 3].Value = model.OrderTotalWeight;
                    sheet.Cells[rowNumber, columnLength - 2].Value = model.UpBatteryTotalWeight;
                    sheet.Cells[rowNumber, columnLength - 1].Value = model.OrderTotalNetWeight;
                    sheet.Cells[rowNumber, columnLength].Value = totalQuantity;
                }
                else
                {
                    sheet.Cells[rowNumber, 1, rowNumber, columnLength - 1].Merge = true;
                    sheet.Cells[rowNumber, columnLength].Value = totalQuantity;
                }

                rowNumber = dataList.Count + 5;
                sheet.Cells[rowNumber, 2, rowNumber, columnLength].Merge = true;
                sheet.Cells[rowNumber, 2].Value = "";


                // The footer is split into thirds rounded down. With 10 columns, third = 3 gives
                // merges 1–3, 4–6 and 8–10, and column 7 stays unmerged. Only the first and the
                // last group receive text.
                if (columnLength >= 4)
                {
                    rowNumber = dataList.Count + 6;
                    int thirdLength = columnLength / 3;
                    sheet.Cells[rowNumber, 1, rowNumber, thirdLength].Merge = true;
                    sheet.Cells[rowNumber, thirdLength + 1, rowNumber, thirdLength * 2].Merge = true;
                    sheet.Cells[rowNumber, columnLength - thirdLength + 1, rowNumber, columnLength].Merge = true;
                    sheet.Cells[rowNumber, 1].Value = $"制单人：{currentUserinfo.Realname}";
                    // The date shown is the current UTC time passed through the same formatting
                    // helper.
                    sheet.Cells[rowNumber, columnLength - thirdLength + 1].Value = $"下单日期：{HtmlExtensions.UtcDateTimeToString(DateTime.UtcNow)}";
                    sheet.Cells[rowNumber, columnLength - thirdLength + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                }

                #endregion

                var minWidth = 6;
                var maxWidth = 50;
                if (columnLength < 5)
                {
                    minWidth = 84 / columnLength;
                }
                sheet.Cells.AutoFitColumns(minWidth, maxWidth);
                package.SaveAs(new FileInfo(newFilePath));
            }
            #endregion
            return $"/files/download/{fileName}";
        }

        #endregion
        /// <summary>
        /// Exports one production for a saoType, matched case-insensitively, which selects a
        /// description and a step code. W4, W5 and F write one line per row from row 2 of
        /// SAOFormat.xlsx. Any other code, including the empty one an unknown type gets, writes a
        /// material list from row 2 of autocountMaterial.xlsx. Returns the site-relative path of
        /// the saved file.
        /// </summary>
        public virtual async Task<string> ExportCustomToExcelAsync(Production production, string saoType)
        {
            var productCategory = await _productCategoryService.GetEntityByIdAsync(production.ProductCategoryId);
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();
            var contract = await _contractService.GetEntityByIdAsync(production.ContractId);

            var model = new ProductDisplayFieldPagedListModel()
            {
                Page = 1,
                ProductCategoryId = production.ProductCategoryId
            };
            var productionProductList = await _productionProductService.GetPagedListAsync(production.Id);
            // The rows are prepared with the fourth flag off, forExcel on and no merging, so each
            // stored row yields one data dictionary.
            model = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(model, productionProductList, ProductDisplayFieldType.ProductionProduct, false, true, false);

            // saoType goes into the file name as passed; the sanitizer replaces only characters
            // not allowed in file names.
            var fileName = GetFileNameForDownload($"{saoType}_{(await _contractService.GetEntityByIdAsync(production.ContractId)).ContractBatch}_{DateTime.Now.ToString("yyMMddHHmmssff")}.xlsx");

            string m_Description = "";
            switch (saoType.ToLower())
            {
                case "assemblysao":
                    m_Description = "ASSEMBLY SAO";
                    break;
                case "chargingsao":
                    m_Description = "CHARGING SAO";
                    break;
                case "packingsao":
                    m_Description = "PACKING SAO";
                    break;
                case "carton":
                    m_Description = "CARTON BOX";
                    break;
                case "adhesivelabel":
                    m_Description = "STICKER";
                    break;
                case "foam":
                    m_Description = "FOAM BOARD";
                    break;
                case "manual":
                    m_Description = "INSTRUCTION BOOK";
                    break;
                case "warranty":
                    m_Description = "WARRANTY CARD";
                    break;
                default:
                    m_Description = "";
                    break;
            }

            string m_Step = "";
            switch (saoType.ToLower())
            {
                case "assemblysao":
                    m_Step = "W4";
                    break;
                case "chargingsao":
                    m_Step = "W5";
                    break;
                case "packingsao":
                    m_Step = "F";
                    break;
                case "carton":
                    m_Step = "A08";
                    break;
                case "adhesivelabel":
                    m_Step = "A09";
                    break;
                case "foam":
                    m_Step = "A10";
                    break;
                case "manual":
                    m_Step = "A11";
                    break;
                case "warranty":
                    m_Step = "A11WC";
                    break;
                default:
                    m_Step = "";
                    break;
            }


            var dataList = (List<Dictionary<string, object>>)model.DataSource;


            // Only these three step codes use the SAO template; every other code, the empty one
            // included, goes to the material branch.
            if (m_Step == "W4" || m_Step == "W5" || m_Step == "F")
            {
                var filePath = CommonHelper.DefaultFileProvider.MapPath("~/files/template/SAOFormat.xlsx");
                var newFilePath = CommonHelper.DefaultFileProvider.MapPath("~/files/download/" + fileName);
                if (System.IO.File.Exists(newFilePath))
                {
                    System.IO.File.Delete(newFilePath);
                }

                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var sheet = package.Workbook.Worksheets[0];
                    // The SAO branch inserts no rows. Data overwrites the template's cells from
                    // row 2 downward.
                    int row = 2;

                    foreach (var item in dataList)
                    {
                        // 获取需要的字段值
                        item.TryGetValue("contractBatch", out var contractBatch);
                        item.TryGetValue("upbattery", out var upbattery);
                        item.TryGetValue("product_model", out var productModel);
                        item.TryGetValue("salesQuantity", out var salesQuantity);
                        item.TryGetValue("abbreviation", out var abbreviation);

                        var m_step = "";
                        // isUS picks the L or E prefix, and a batch starting with 'C' adds "I-" in
                        // front. For example, a batch that does not start with 'C', isUS false,
                        // step W5, upbattery X and abbreviation Y give "E-W5-X-Y".
                        var isUS = contract.CountryId == 133;
                        if (contract.ContractBatch.StartsWith('C'))
                        {
                            m_step = isUS ? "I-L-" : "I-E-";
                            m_step += m_Step;
                        }
                        else
                        {
                            m_step = isUS ? "L-" : "E-";
                            m_step += m_Step;
                        }

                        var entityBatch = "";
                        // ToString is called on upbattery directly, so every data row must carry a
                        // non-null upbattery value.
                        var col2 = m_step + upbattery.ToString() + "-" + abbreviation;

                        // Column 5 holds the contract batch and the product model separated by a
                        // space.
                        entityBatch = $"{contract.ContractBatch} {productModel}";

                        // 填充表格数据
                        
                        sheet.Cells[row, 1].Value = "M";
                        sheet.Cells[row, 2].Value = "<<New>>";
                        sheet.Cells[row, 3].Value = "";
                        sheet.Cells[row, 4].Value = col2;
                        sheet.Cells[row, 5].Value = entityBatch;
                        sheet.Cells[row, 6].Value = m_Description;
                        sheet.Cells[row, 7].Value = "WH E";
                        sheet.Cells[row, 8].Value = salesQuantity;

                        row++;
                        upbattery = null;
                        productModel = null;
                        salesQuantity = null;
                        abbreviation = null;
                    }

                    sheet.Cells.AutoFitColumns(6, 50);
                    package.SaveAs(new FileInfo(newFilePath));

                }


            }
            else
            {
                var filePath = CommonHelper.DefaultFileProvider.MapPath("~/files/template/autocountMaterial.xlsx");
                var newFilePath = CommonHelper.DefaultFileProvider.MapPath("~/files/download/" + fileName);
                if (System.IO.File.Exists(newFilePath))
                {
                    System.IO.File.Delete(newFilePath);
                }
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var sheet = package.Workbook.Worksheets[0];

                    // The material branch inserts dataList.Count − 1 rows at row 2, styled like
                    // row 2, so every item gets a styled line.
                    if (dataList.Count > 1)
                    {
                        sheet.InsertRow(2, dataList.Count - 1, 2);
                    }

                    int row = 2;

                    foreach (var item in dataList)
                    {
                        // 获取需要的字段值
                        item.TryGetValue("contractBatch", out var contractbatch);
                        item.TryGetValue("upbattery", out var upbattery);
                        item.TryGetValue("product_model", out var productModel);
                        item.TryGetValue("salesQuantity", out var salesQuantity);
                        item.TryGetValue("abbreviation", out var abbreviation);

                        // The step code and the model are joined without a separator: A08, M1 and
                        // Z give "A08M1-Z". An unknown type leaves the code empty, giving "M1-Z".
                        var productDescription = m_Step + productModel + "-" + abbreviation;


                        //填充文件的数据
                        sheet.Cells[row, 1].Value = contract.ContractBatch;
                        sheet.Cells[row, 2].Value = productDescription;
                        sheet.Cells[row, 3].Value = productModel;
                        sheet.Cells[row, 4].Value = abbreviation;
                        sheet.Cells[row, 5].Value = salesQuantity;

                        row++;

                    }

                    sheet.Cells.AutoFitColumns(6, 50);
                    package.SaveAs(new FileInfo(newFilePath));

                }


            }
            return $"/files/download/{fileName}";
        }


        /// <summary>
        /// The summary counterpart of the custom export. The rows come from several productions and
        /// can be merged by product, and the contract for each SAO line is found through that row's
        /// own contractBatch field. The material sheet takes its batch from the row, leaves column
        /// 5 blank and puts the quantity in column 6.
        /// </summary>
        public virtual async Task<string> ExportCustomSummarizeToExcelAsync(int productCategoryId, int[] productionIds, string saoType, bool merge = false)
        {
            var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();

            var productionProductList = await _productionProductService.GetListAsync(productionIds);
            var productionProductPagedList = new PagedList<ProductionProduct>(productionProductList, 0, int.MaxValue);
            string m_Description = "";
            switch (saoType.ToLower())
            {
                case "assemblysao":
                    m_Description = "ASSEMBLY SAO";
                    break;
                case "chargingsao":
                    m_Description = "CHARGING SAO";
                    break;
                case "packingsao":
                    m_Description = "PACKING SAO";
                    break;
                default:
                    // Types other than the three SAO ones use their own name in upper case, so
                    // "carton" gives "CARTON" here, where the single-production export gives
                    // "CARTON BOX".
                    m_Description = saoType.ToUpper();
                    break;
            }

            string m_Step = "";
            switch (saoType.ToLower())
            {
                case "assemblysao":
                    m_Step = "W4";
                    break;
                case "chargingsao":
                    m_Step = "W5";
                    break;
                case "packingsao":
                    m_Step = "F";
                    break;
                case "carton":
                    m_Step = "A08";
                    break;
                case "adhesivelabel":
                    m_Step = "A09";
                    break;
                case "foam":
                    m_Step = "A10";
                    break;
                case "manual":
                    m_Step = "A11";
                    break;
                case "warranty":
                    m_Step = "A11WC";
                    break;
                default:
                    m_Step = "";
                    break;
            }

            #region 合并重复产品
            // This is the same merge as in the summary model: later rows' quantities are added
            // into the first row object for the product, in the loaded list.
            if (merge)
            {
                var mergeProductionProductList = new List<ProductionProduct>();
                foreach (var productionProduct in productionProductList)
                {
                    if (mergeProductionProductList.Find(p => p.ProductId == productionProduct.ProductId) == null)
                    {
                        mergeProductionProductList.Add(productionProduct);
                    }
                    else
                    {
                        mergeProductionProductList.Find(p => p.ProductId == productionProduct.ProductId).SalesQuantity += productionProduct.SalesQuantity;
                    }
                }
                productionProductPagedList = new PagedList<ProductionProduct>(mergeProductionProductList, 0, int.MaxValue);
            }

            #endregion

            //产品显示字段
            var productDisplayFieldPagedListModel = new ProductDisplayFieldPagedListModel()
            {
                Page = 1,
                ProductCategoryId = productCategoryId
            };

            // The factory receives the page with the merged rows when merge is set.
            productDisplayFieldPagedListModel = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(productDisplayFieldPagedListModel, productionProductPagedList, ProductDisplayFieldType.ProductionProduct, false, true);

            // The file name starts with m_Description, so an unknown type's upper-case name
            // appears in it.
            var fileName = GetFileNameForDownload($"{m_Description}_汇总_{ DateTime.Now.ToString("yyMMddHHmmssff") }.xlsx");


            var dataList = (List<Dictionary<string, object>>)productDisplayFieldPagedListModel.DataSource;


            if (m_Step == "W4" || m_Step == "W5" || m_Step == "F")
            {
                var filePath = CommonHelper.DefaultFileProvider.MapPath("~/files/template/SAOFormat.xlsx");
                var newFilePath = CommonHelper.DefaultFileProvider.MapPath("~/files/download/" + fileName);
                if (System.IO.File.Exists(newFilePath))
                {
                    System.IO.File.Delete(newFilePath);
                }

                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var sheet = package.Workbook.Worksheets[0];
                    int row = 2;

                    foreach (var item in dataList)
                    {
                        // 获取需要的字段值
                        item.TryGetValue("contractBatch", out var contractBatch);
                        item.TryGetValue("upbattery", out var upbattery);
                        item.TryGetValue("product_model", out var productModel);
                        item.TryGetValue("salesQuantity", out var salesQuantity);
                        item.TryGetValue("abbreviation", out var abbreviation);

                        // Each row's contract is looked up by its contractBatch text and
                        // dereferenced, so every batch must resolve. After a merge, the row
                        // carries the batch of the first occurrence kept.
                        var contract = await _contractService.GetContractByContractBatchAsync(Convert.ToString(contractBatch));
                        var m_step = "";

                        var isUS = contract.CountryId == 133;
                        if (contract.ContractBatch.StartsWith('C'))
                        {
                            m_step = isUS ? "I-L-" : "I-E-";
                            m_step += m_Step;
                        }
                        else
                        {
                            m_step = isUS ? "L-" : "E-";
                            m_step += m_Step;
                        }

                        var entityBatch = "";
                        var col2 = m_step + upbattery.ToString() + "-" + abbreviation;

                        entityBatch = $"{contract.ContractBatch} {productModel}";

                        // 填充表格数据
                        sheet.Cells[row, 1].Value = "M";
                        sheet.Cells[row, 2].Value = "<<New>>";
                        sheet.Cells[row, 3].Value = "";
                        sheet.Cells[row, 4].Value = col2;
                        sheet.Cells[row, 5].Value = entityBatch;
                        sheet.Cells[row, 6].Value = m_Description;
                        sheet.Cells[row, 7].Value = "WH E";
                        sheet.Cells[row, 8].Value = salesQuantity;

                        row++;
                        upbattery = null;
                        productModel = null;
                        salesQuantity = null;
                        abbreviation = null;
                    }

                    sheet.Cells.AutoFitColumns(6, 50);
                    package.SaveAs(new FileInfo(newFilePath));

                }


            }
            else
            {
                var filePath = CommonHelper.DefaultFileProvider.MapPath("~/files/template/autocountMaterial.xlsx");
                var newFilePath = CommonHelper.DefaultFileProvider.MapPath("~/files/download/" + fileName);
                if (System.IO.File.Exists(newFilePath))
                {
                    System.IO.File.Delete(newFilePath);
                }
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var sheet = package.Workbook.Worksheets[0];

                    if (dataList.Count > 1)
                    {
                        sheet.InsertRow(2, dataList.Count - 1, 2);
                    }

                    int row = 2;

                    foreach (var item in dataList)
                    {
                        // 获取需要的字段值
                        item.TryGetValue("contractBatch", out var contractbatch);
                        item.TryGetValue("upbattery", out var upbattery);
                        item.TryGetValue("product_model", out var productModel);
                        item.TryGetValue("salesQuantity", out var salesQuantity);
                        item.TryGetValue("abbreviation", out var abbreviation);

                        var productDescription = m_Step + productModel + "-" + abbreviation;

                        //填充文件的数据
                        sheet.Cells[row, 1].Value = contractbatch;
                        sheet.Cells[row, 2].Value = productDescription;
                        sheet.Cells[row, 3].Value = productModel;
                        sheet.Cells[row, 4].Value = abbreviation;
                        // Column 5 is written as blank, and the quantity goes in column 6.
                        sheet.Cells[row, 5].Value = "";
                        sheet.Cells[row, 6].Value = salesQuantity;

                        row++;

                    }
                    sheet.Cells.AutoFitColumns(6, 50);
                    package.SaveAs(new FileInfo(newFilePath));
                }


            }
            return $"/files/download/{fileName}";

        }


        #region Utilities
        /// <summary>
        /// 生产产品（递归）
        /// </summary>
        /// <param name="allProductBomList"></param>
        /// <param name="productionList"></param>
        /// <param name="productList"></param>
        /// <param name="productionProductList"></param>
        /// <param name="parentProductionProduct"></param>
        /// <returns></returns>
        private async Task<IList<ProductionProduct>> CreateProductionProductByRecursiveAsync(List<ProductBom> allProductBomList, List<Production> productionList, List<Product> productList, List<ProductionProduct> productionProductList, ProductionProduct parentProductionProduct)
        {
            //产品bom
            var productBomList = allProductBomList.FindAll(pb => pb.ParentProductId == parentProductionProduct.ProductId);
            // Children are the BOM links whose ParentProductId is the parent row's product, and
            // descent stops at a product without children. The BOM links must contain no cycle,
            // since nothing else stops the descent.
            foreach (var productBom in productBomList)
            {
                // A child whose product is not in the loaded list is skipped together with its
                // whole subtree.
                var product = productList.Find(pt => pt.Id == productBom.ProductId);
                if (product == null) continue;

                //找到对应生产记录
                var production = productionList.Find(p => p.ProductCategoryId == productList.Find(pt => pt.Id == productBom.ProductId)?.ProductCategoryId);
                // A child whose category has no production in productionList is also skipped with
                // its subtree.
                if (production == null) continue;

                // The pool is searched by production and product, so quantities from different
                // parents and order products meet in one row.
                var productionProduct = productionProductList.Find(pd => pd.ProductionId == production.Id && pd.ProductId == productBom.ProductId);
                ProductionProduct share;
                // Children in categories 13 and 20 get their BOM number multiplied by 6, whether
                // their row is created or found again. For example, a parent SalesQuantity of 10
                // with a BOM number of 2 gives 120 instead of 20.
                var number = productBom.Number;
                if (product.ProductCategoryId == 13 || product.ProductCategoryId == 20)
                {
                    number = productBom.Number * 6;
                }
                //不存在则新增
                if (productionProduct == null)
                {
                    // A new row inherits the parent's OrderProductId and is added to the shared
                    // pool.
                    productionProduct = new ProductionProduct
                    {
                        ProductionId = production.Id,
                        ProductId = productBom.ProductId,
                        OrderProductId = parentProductionProduct.OrderProductId,
                        SalesQuantity = parentProductionProduct.SalesQuantity * number
                    };
                    productionProductList.Add(productionProduct);
                    share = productionProduct;
                }
                else
                {  //存在则增加
                    productionProduct.SalesQuantity += parentProductionProduct.SalesQuantity * number;
                    // share is a detached row that carries only the quantity just added. It has no
                    // ProductionId and is never added to the pool; it serves only as the parent
                    // for the next level.
                    share = new ProductionProduct { ProductId = productBom.ProductId, OrderProductId = productionProduct.OrderProductId, SalesQuantity = parentProductionProduct.SalesQuantity * number };
                }

                // Recursion descends with this parent's share of the child row: a new row passes
                // on all it holds, a row found again only what was just added, since it passed on
                // the rest before. For example, a parent of 10, a child BOM number of 2 and a
                // grandchild BOM number of 3 give 20 and then 60.
                await CreateProductionProductByRecursiveAsync(allProductBomList, productionList, productList, productionProductList, share);

            }

            // The same pool that was passed in is returned, holding every row added by this call
            // and its descendants.
            return productionProductList;
        }

        /// <summary>
        /// Builds one tuple per picture mapped to the production. The URL comes from
        /// GetPictureUrlAsync; the file name, MIME type, alt and title come from
        /// GetPictureByIdAsync, which is called once for each field. Every mapped picture must
        /// exist.
        /// </summary>
        private async Task PreparePictureListAsync(ProductionDetailModel model, Production production)
        {
            var pictureMappings = await _pictureMappingService.GetListAsync(production);
            model.PictureList = await pictureMappings.SelectAwait(async op =>
            {
                return (
                    FileUrl: await _pictureService.GetPictureUrlAsync(op.PictureId),
                    FileName: (await _pictureService.GetPictureByIdAsync(op.PictureId)).Filename,
                    MimeType: (await _pictureService.GetPictureByIdAsync(op.PictureId)).MimeType,
                    AltAttribute: (await _pictureService.GetPictureByIdAsync(op.PictureId)).AltAttribute,
                    TitleAttribute: (await _pictureService.GetPictureByIdAsync(op.PictureId)).TitleAttribute
                );
            })
            .ToListAsync();
        }

        /// <summary>
        /// Replaces each character that the current platform's Path.GetInvalidFileNameChars lists
        /// with '_'. For example, on Windows "A/B:1.xlsx" becomes "A_B_1.xlsx".
        /// </summary>
        private static string GetFileNameForDownload(string fileName)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            return string.Concat(fileName.Select(c => invalidChars.Contains(c) ? '_' : c));
        }

        #endregion
    }

}
