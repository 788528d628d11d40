/*
 * Builds purchase records from orders and turns purchases into view models and Excel sheets.
 * CreatePurchaseAsync writes a Purchase, plus one PurchaseProduct per order line, for each
 * production type that is not self-produced. The Prepare methods read purchases, contracts, users,
 * products and order-line records back through the injected services to fill header lists, row
 * dictionaries and detail models. Each Excel export fills a model through those Prepare methods,
 * or through the display-field factory directly, then copies its headers and row dictionaries into
 * a copy of one template workbook and returns the saved file's site-relative path. Row
 * dictionaries are keyed by the header Field values, which is how cells line up with columns.
 */
using AutoMapper;
using OfficeOpenXml;
using Ellevik.Api.Factories.Products;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
using Ellevik.Api.Models.Purchases;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.PM;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Core.Domain.Stores;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Auth;
using Ellevik.Services.Brands;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;
using Ellevik.Services.Orders;
using Ellevik.Services.PM;
using Ellevik.Services.Products;
using Ellevik.Services.Purchases;
using Ellevik.Services.Stores;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Purchases
{
    /// <summary>
    /// Represents the purchase factory implementation
    /// </summary>
    public partial class PurchaseFactory : IPurchaseFactory
    {
        #region Fields

        /// <summary>
        /// Supplies the signed-in user whose real name fills the preparer cell in every export.
        /// </summary>
        private readonly IAuthService _authService;

        private readonly IBrandService _brandService;

        private readonly IProductCategoryService _productCategoryService;

        private readonly IProductCategoryBomService _categoryBomService;

        private readonly IContractService _contractService;

        private readonly ICurrencyService _currencyService;

        private readonly IProductService _productService;

        private readonly IProductCategoryAttributeService _productAttributeService;

        private readonly IProductAttributeRecordService _productAttributeValueService;

        private readonly IProductDisplayFieldService _productDisplayFieldService;

        private readonly IPurchaseService _purchaseService;

        private readonly IPurchaseProductService _purchaseProductService;

        private readonly IProductionTypeService _productionTypeService;

        private readonly IPictureMappingService _pictureMappingService;

        private readonly IOrderService _orderService;

        private readonly IOrderProductService _orderProductService;

        private readonly IOrderProductRecordService _orderProductRecordService;

        private readonly IPictureService _pictureService;

        private readonly IUserinfoService _userinfoService;

        private readonly IStoreService _storeService;

        private readonly ILocalizationService _localizationService;

        /// <summary>
        /// Used only by the summary preparer, which reads the current user's real name for
        /// PreparedByRealname.
        /// </summary>
        private readonly IWorkContext _workContext;

        /// <summary>
        /// Called for the category parameter flags that decide which optional columns each
        /// purchase-product row gets.
        /// </summary>
        private readonly IProductCategoryModelFactory _productCategoryModelFactory;

        /// <summary>
        /// Supplies the display-field header lists and the row data for the detail, summary and
        /// custom exports.
        /// </summary>
        private readonly IProductDisplayFieldFactory _productDisplayFieldFactory;

        #endregion

        #region Ctor

        /// <summary>
        /// Every dependency is kept in a readonly field and the factory holds no other state, so
        /// one instance carries nothing from one call to the next.
        /// </summary>
        public PurchaseFactory(IAuthService authService,
            IBrandService brandService,
            IProductCategoryService productCategoryService,
            IProductCategoryBomService categoryBomService,
            IContractService contractService, 
            ICurrencyService currencyService,
            IProductService productService,
            IProductCategoryAttributeService productAttributeService,
            IProductAttributeRecordService productAttributeValueService,
            IProductDisplayFieldService productDisplayFieldService,
            IPurchaseService purchaseService,
            IPurchaseProductService purchaseProductService,
            IProductionTypeService productionTypeService,
            IPictureMappingService pictureMappingService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            IOrderProductRecordService orderProductRecordService,
            IPictureService pictureService,
            IUserinfoService userinfoService,
            IStoreService storeService,
            ILocalizationService localizationService, 
            IWorkContext workContext,
            IProductCategoryModelFactory productCategoryModelFactory,
            IProductDisplayFieldFactory productDisplayFieldFactory)
        {
            _authService = authService;
            _brandService = brandService;
            _productCategoryService = productCategoryService;
            _categoryBomService = categoryBomService;
            _contractService = contractService;
            _currencyService = currencyService;
            _productService = productService;
            _productAttributeService = productAttributeService;
            _productAttributeValueService = productAttributeValueService;
            _productDisplayFieldService = productDisplayFieldService;
            _purchaseService = purchaseService;
            _purchaseProductService = purchaseProductService;
            _productionTypeService = productionTypeService;
            _pictureMappingService = pictureMappingService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _orderProductRecordService = orderProductRecordService;
            _pictureService = pictureService;
            _userinfoService = userinfoService;
            _storeService = storeService;
            _localizationService = localizationService;
            _workContext = workContext;
            _productCategoryModelFactory = productCategoryModelFactory;
            _productDisplayFieldFactory = productDisplayFieldFactory;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the single-order overload for each order in list order, one after another, awaiting
        /// each before the next. An empty list returns true at once, and true is also returned
        /// after the loop.
        /// </summary>
        public virtual async Task<bool> CreatePurchaseAsync(IList<Order> orderList)
        {
            if (!orderList.Any())
                return true;

            var result = true;
            foreach (var item in orderList)
            {
                await CreatePurchaseAsync(item);
            }

            return result;
        }

        /// <summary>
        /// Only orders in Executing or ProductionPlan status are handled; any other status
        /// returns false and writes nothing. Each production type of the order's category that is
        /// not self-produced gets its own Purchase, and every order product is copied into it. Two
        /// such types therefore give two purchases with the same lines.
        /// </summary>
        public virtual async Task<bool> CreatePurchaseAsync(Order order)
        {
            //分配采购
            if (order.OrderStatus != OrderStatus.Executing && order.OrderStatus != OrderStatus.ProductionPlan)
                return false;

            // The contract supplies the purchase's UserinfoId and, through a second lookup of the
            // same id below, its Description.
            var contract = await _contractService.GetEntityByIdAsync(order.ContractId);
            // All lines of the order are read once and copied into every purchase created in the
            // loop.
            var orderProductList = await _orderProductService.GetListByOrderIdAsync(order.Id);
            // Production types for the order's category; each one is tested for SelfProduction
            // below.
            var productTypeList = await _productionTypeService.GetListAsync(order.ProductCategoryId);
            // Every purchase created here is tied to store 1, which the exports later use to look
            // up the company name printed on the sheet.
            var assoStoreId = 1;
                foreach (var productType in productTypeList)
                {
                    //非自产则产生采购记录
                    if (!productType.SelfProduction)
                    {
                        // PurchaseNo is the local time formatted as yyMMddHHmmss, twelve digits to
                        // the second, so purchases made within the same second get the same value.
                        var purchase = new Purchase
                        {
                            PurchaseNo = DateTime.Now.ToString("yyMMddHHmmss"),
                            UserinfoId = contract.UserinfoId,
                            ContractId = order.ContractId,
                            OrderId = order.Id,
                            ProductCategoryId = order.ProductCategoryId,
                            StoreId = assoStoreId,
                            PurchaseStatus = PurchaseStatus.ToBePurchased,
                            Description = (await _contractService.GetEntityByIdAsync(order.ContractId)).Description,
                            CreatedUtc = DateTime.UtcNow
                        };
                        // The insert must come before the line list is built, because each
                        // PurchaseProduct takes purchase.Id as its PurchaseId.
                        await _purchaseService.InsertAsync(purchase);


                        //采购产品记录
                        var purchaseProductList = new List<PurchaseProduct>();
                        // One PurchaseProduct per order line, keeping the order line's Id and
                        // using its SalesQuantity as the quantity to buy; a line selling 12 units
                        // becomes a purchase line of 12.
                        foreach (var orderProduct in orderProductList)
                        {
                            purchaseProductList.Add(new PurchaseProduct
                            {
                                PurchaseId = purchase.Id,
                                ProductId = orderProduct.ProductId,
                                OrderProductId = orderProduct.Id,
                                PurchaseQuantity = orderProduct.SalesQuantity
                            });
                        }
                        // The whole batch of lines for this purchase is inserted in one call after
                        // the loop.
                        await _purchaseProductService.InsertAsync(purchaseProductList);                    

                        //自产生产状态定为生产中
                        if (productType.ProductCategoryId == order.ProductCategoryId)
                        {
                            order.OrderStatusId = (int)OrderStatus.Manufacturing;
                            await _orderService.UpdateAsync(order);
                        }
                    }
                }

            // Reached for any order in the two allowed statuses, including when no purchase was
            // created because every type was self-produced or the type list was empty.
            return true;
        }

        /// <summary>
        /// Builds the header definitions for the purchase list grid and stores them on the given
        /// model, which is returned. The nine Field names are the same keys
        /// PreparePurchasePagedListModelAsync writes into each row dictionary, so a column added
        /// here needs a matching row.Add there. The headers are the same for any category id.
        /// </summary>
        public virtual async Task<PurchaseListPreModel> PreparePurchaseListPreModelAsync(int productCategoryId, PurchaseListPreModel purchaseListPreModel)
        {
            //产品类型参数
            await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategoryId);

            var categryBomList = await _categoryBomService.GetListAsync(productCategoryId);


            //表头
            var tableOptions = new List<TableOptionsModel>();
            // Headers come from localization resource keys; FieldType tells the grid whether to
            // render the cell as text or as a date.
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "purchaseNo",
                Header = await _localizationService.GetResourceAsync("purchases.purchase.fields.purchaseNo"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "contractBatch",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.contractBatch"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "purchaseType",
                Header = await _localizationService.GetResourceAsync("purchases.purchase.fields.purchaseType"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "realname",
                Header = await _localizationService.GetResourceAsync("purchases.purchase.fields.realname"),
                FieldType = "text"
            });
            // The three date columns pair with the local-time values written into the paged list
            // rows.
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "createdDate",
                Header = await _localizationService.GetResourceAsync("purchases.purchase.fields.createddate"),
                FieldType = "date"
            });
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "planCompletedDate",
                Header = await _localizationService.GetResourceAsync("purchases.purchase.fields.planCompletedDate"),
                FieldType = "date"
            });
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "completedDate",
                Header = await _localizationService.GetResourceAsync("purchases.purchase.fields.completedDate"),
                FieldType = "date"
            });
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "purchaseStatusText",
                Header = await _localizationService.GetResourceAsync("purchases.purchase.fields.purchasestatustext"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "purchaseRealname",
                Header = await _localizationService.GetResourceAsync("purchases.purchase.fields.purchaseRealname"),
                FieldType = "text"
            });

            // Replaces any HeaderData already on the model.
            purchaseListPreModel.HeaderData = tableOptions;

            return purchaseListPreModel;
        }

        /// <summary>
        /// Turns one page of purchases into row dictionaries keyed by the Field names of the list
        /// headers, then hands the page to the model for its paging state. Each row runs its own
        /// contract, category and user lookups.
        /// </summary>
        public virtual async Task<PurchasePagedListModel> PreparePurchasePagedListModelAsync(PurchasePagedListModel model,
            IPagedList<Purchase> purchaseList)
        {
            // With an empty page the model comes back untouched: DataSource is not set and
            // LoadPagedList is not called.
            if (purchaseList.Count == 0)
                return model;

            //数据
            var dataList = new List<Dictionary<string, object>>();
            foreach (var purchase in purchaseList)
            {
                Dictionary<string, object> row = new Dictionary<string, object>();
                row.Add("id", purchase.Id);
                // Format "N" gives the Guid as 32 hex digits without hyphens, the same form the
                // detail model uses for its Gid.
                row.Add("gid", purchase.Gid.ToString("N"));
                row.Add("purchaseNo", purchase.PurchaseNo);
                // The GetAsync extension applies the selector with m?., so a missing contract
                // yields a null batch instead of an exception.
                row.Add("contractBatch", 
                    await _contractService.GetEntityByIdAsync(purchase.ContractId)
                        .GetAsync(m => m?.ContractBatch));
                row.Add("purchaseType",
                    (await _productCategoryService.GetEntityByIdAsync(purchase.ProductCategoryId)).Name);
                row.Add("realname",
                    (await _userinfoService.GetUserinfoByIdAsync(purchase.UserinfoId)).Realname);
                // CreatedUtc is converted with DateTime.ToLocalTime, while the planned and
                // completed dates go through UtcDateTimeToToLocalTime.
                row.Add("createdDate", purchase.CreatedUtc.ToLocalTime());
                row.Add("planCompletedDate", purchase.PlannedCompletionDateUtc.UtcDateTimeToToLocalTime());
                row.Add("completedDate", purchase.CompletionDateUtc.UtcDateTimeToToLocalTime());
                // The status cell holds the enum's description text, not its numeric value.
                row.Add("purchaseStatusText", purchase.PurchaseStatus.GetDescription());
                // When the purchasing user is missing, the whole ?. chain short-circuits and the
                // cell is null; otherwise the real name passes through ToPlaceHolderString.
                row.Add("purchaseRealname",
                    (await _userinfoService.GetUserinfoByIdAsync(purchase.PurchaseUserinfoId))
                    ?.Realname.ToPlaceHolderString());

                dataList.Add(row);
            };
            // DataSource gets one dictionary per purchase, in page order.
            model.DataSource = dataList;
            model.LoadPagedList(purchaseList);

            return model;
        }

        /// <summary>
        /// Builds row dictionaries for one page of purchase lines, combining fixed product columns,
        /// category-dependent optional columns, display-field values taken from the order-line
        /// records and, for Type 3, price and cost columns. The purchase is found from model.Gid,
        /// so the model must carry the Gid of the purchase these lines belong to.
        /// </summary>
        public virtual async Task<PurchaseProductPagedListModel> PreparePurchaseProductPagedListModelAsync(PurchaseProductPagedListModel model,
            IPagedList<PurchaseProduct> purchaseProductList)
        {
            // An empty page returns the model unchanged, so PurchaseProductList, paging and
            // CurrencyList stay as the caller set them.
            if (purchaseProductList.Count == 0)
                return model;

            //产品类型参数
            var purchase = await _purchaseService.GetPurchaseByGuidAsync(model.Gid.ToGuid());
            var contract = await _contractService.GetEntityByIdAsync(purchase.ContractId);
            // The returned flags (ProductNameEnable, BrandEnable, StockEnable) and Sku decide
            // which optional cells each row gets.
            var productCategoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);

            var categryBomList = await _categoryBomService.GetListAsync(model.ProductCategoryId);

            var productIds =
                purchaseProductList.Select(pp => pp.ProductId)
                    .ToArray();
            await _productAttributeService.GetPagedListAsync(model.ProductCategoryId, true);

            var productAttributeValueList =
                (await _productAttributeValueService.GetListByProductIdsAsync(productIds))
                .ToList();

            //显示 基础字段表头
            var productDisplayFieldList = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, ProductDisplayFieldType.PurchaseList);
            var dataList = new List<Dictionary<string, object>>();
            foreach (var purchaseProduct in purchaseProductList)
            {
                // Each line needs its product, its source order line and that line's key/value
                // records; these lookups run once per row.
                var product = await _productService.GetEntityByIdAsync(purchaseProduct.ProductId);
                //基础字段+默认字段
                var orderProduct = await _orderProductService.GetEntityByIdAsync(purchaseProduct.OrderProductId);
                var orderProductRecordList =
                    (await _orderProductRecordService.GetPagedListAsync(orderProduct.Id)).ToList();

                Dictionary<string, object> row = new Dictionary<string, object>();

                row.Add("id", purchaseProduct.Id);
                row.Add("productNo", product.ProductNo);
                // The category name comes from the product's own category, not from
                // model.ProductCategoryId.
                row.Add("productCategoryName",
                    (await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId)).Name);

                if (productCategoryPara.ProductNameEnable)
                    row.Add("productName", product.ProductName);
                // A missing brand short-circuits the ?. chain and leaves the cell null; a found
                // brand's name goes through ToPlaceHolderString.
                if (productCategoryPara.BrandEnable)
                    row.Add("brandName",
                        (await _brandService.GetEntityByIdAsync(product.BrandId))
                        ?.BrandName.ToPlaceHolderString());

                //基础字段
                foreach (var item in productDisplayFieldList)
                {
                    // Records are matched by exact key with Equals; a display field with no
                    // matching record gets a null value through the ?. chain.
                    var orderProductRecord = orderProductRecordList.Find(opr => opr.Key.Equals(item.Key));
                    string value = orderProductRecord?.Value.ToPlaceHolderString();
                    // Keys already in the row, such as productNo or productName, keep their fixed
                    // values; a display field with the same key is skipped rather than making Add
                    // throw.
                    if (!row.ContainsKey(item.Key))
                        row.Add(item.Key, value);
                }
                //确保其它表头的信息
                if(productCategoryPara.StockEnable)
                    row.Add("sku", productCategoryPara.Sku);
                // Assigning through the indexer works whether or not a display field already added
                // this key, and replaces any earlier value with the record's value.
                row["externalnewenergyconfig"] = orderProductRecordList.Find(opr => opr.Key.Equals("externalnewenergyconfig"))?.Value.ToPlaceHolderString();

                // The purchase line's own quantity, independent of what has been stored.
                row.Add("purchaseQuantity", purchaseProduct.PurchaseQuantity);

                if (purchase.PurchaseStatus == PurchaseStatus.PartReturned)
                {
                    // Under PartReturned the inStorageQuantity cell shows what is still to be stored,
                    // floored at 0. For example, 10 purchased with 4 stored shows 6, and 10
                    // purchased with 12 stored shows 0.
                    var availableQuantity = purchaseProduct.PurchaseQuantity - purchaseProduct.InStorageQuantity;
                    row.Add("inStorageQuantity", availableQuantity > 0 ? availableQuantity : 0);
                }

                //导出采购Excel加载合同金额和成本以及币种标识
                if (model.Type == 3)
                {
                    var order = await _orderService.GetEntityByIdAsync(orderProduct.OrderId);
                    // A CostCurrencyId of 0 takes the first row's order currency, and later rows
                    // compare against that. If the first order uses currency 2, a later row whose
                    // order uses 5 gets productCost 0 while costSymbol still shows currency 2's
                    // code.
                    if (model.CostCurrencyId == 0)
                        model.CostCurrencyId = order.CostCurrencyId;
                    // The contract currency code and the price are concatenated into one string,
                    // so code USD with price 12.50 gives "USD12.50".
                    row.Add(
                        "contractPrice",
                        (await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId)).CurrencyCode +
                        orderProduct.ContractPrice);
                    
                    // default for decimal is 0, so a cost in another currency shows as 0 instead
                    // of being mixed into the same column.
                    decimal productCost = orderProduct.ProductCost;
                    if (model.CostCurrencyId != order.CostCurrencyId)
                        productCost = default;
                    row.Add(
                        "productCost", 
                        productCost);
                    row.Add(
                        "costSymbol",
                        (await _currencyService.GetCurrencyByIdAsync(model.CostCurrencyId)).CurrencyCode);
                }

                dataList.Add(row);
            }

            model.PurchaseProductList = dataList;
            // Paging state is taken from the page that was passed in, not from the row list.
            model.LoadPagedList(purchaseProductList);

            //货币类型下拉
            model.CurrencyList = 
                await _currencyService.GetCurrencyListAsync();

            return model;
        }

        /// <summary>
        /// Fills a detail model for one purchase: header fields from the purchase, its contract,
        /// order, category and users, then the product grid's columns and rows from the
        /// display-field factory, then the attached pictures. With forExcel the grid leaves out
        /// availableQuantity and inStorageQuantity, so purchaseQuantity stays the last column,
        /// under which ExportToExcelAsync writes the total.
        /// </summary>
        public virtual async Task<PurchaseDetailModel> PreparePurchaseDetailModelAsync(PurchaseDetailModel model, Purchase purchase, bool forExcel = false)
        {
            // A null purchase returns null even when a model was passed in.
            if (purchase == null)
                return null;

            // ExportToExcelAsync passes null here, so a fresh model is made.
            if (model == null)
                model = new PurchaseDetailModel();

            //获取合同
            var contract = await _contractService.GetEntityByIdAsync(purchase.ContractId);

            //获取订单
            var order = await _orderService.GetEntityByIdAsync(purchase.OrderId);

            //产品类型
            var productCategory = await _productCategoryService.GetEntityByIdAsync(purchase.ProductCategoryId);

            //相关采购单
            model.Gid = purchase.Gid.ToString("N");
            // Category id, name and system name come from the purchase's category record.
            model.ProductCategoryId = productCategory.Id;
            model.Name = productCategory.Name;
            model.SystemName = productCategory.SystemName;
            model.PurchaseNo = purchase.PurchaseNo;
            model.ContractNo = contract.ContractNo;
            model.ContractBatch = contract.ContractBatch;
            // SalesName is the contract owner's real name, while Realname belongs to the
            // purchase's own UserinfoId.
            model.SalesName = (await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId)).Realname;
            model.Realname = (await _userinfoService.GetUserinfoByIdAsync(purchase.UserinfoId)).Realname;
            model.PlannedCompletionDate = order.PlannedCompletionDateUtc.UtcDateTimeToToLocalTime();
            model.PlannedCompletionDate = purchase.PlannedCompletionDateUtc.UtcDateTimeToToLocalTime();
            model.CompletedDate = purchase.CompletionDateUtc.UtcDateTimeToToLocalTime();
            model.PurchaseRealname =
                (await _userinfoService.GetUserinfoByIdAsync(purchase.PurchaseUserinfoId))
                ?.Realname.ToPlaceHolderString();
            model.Description = purchase.Description;
            model.PurchaseStatusId = purchase.PurchaseStatusId;
            model.PurchaseStatus = purchase.PurchaseStatus.GetDescription();
            // CreatedTime shows the contract's execution start converted to local time, not the
            // purchase's CreatedUtc.
            model.CreatedTime = contract.ExecutionStartDateUtc.UtcDateTimeToToLocalTime();
            model.UnlockOperate = true;
            // Setting product cost is offered only for the DataExchanger and ColdDrink categories,
            // compared by id against the enum values, and not once the purchase is PartReturned.
            model.DisplaySetProductCost = (purchase.ProductCategoryId == (int)ProductCategoryType.DataExchanger || purchase.ProductCategoryId == (int)ProductCategoryType.ColdDrink)
                && purchase.PurchaseStatus != PurchaseStatus.PartReturned;

            //产品列表
            var productDisplayFieldPagedListModel = new ProductDisplayFieldPagedListModel()
            {
                Page = 1,
                ProductCategoryId = purchase.ProductCategoryId
            };

            // The purchase's lines; TotalQuantity below sums whatever this call returns.
            var purchaseProductList = await _purchaseProductService.GetPagedListAsync(purchase.Id);

            // The category's display-field headers come first; the quantity columns below are
            // appended after them in a fixed order.
            model.PurchaseProductListHead = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(purchase.ProductCategoryId, ProductDisplayFieldType.PurchaseList);

            //add field 可用数量
            if (purchase.PurchaseStatus != PurchaseStatus.PartReturned && !forExcel)
            {
                model.PurchaseProductListHead.Add(new TableOptionsModel
                {
                    Field = "availableQuantity",
                    Header = await _localizationService.GetResourceAsync("purchases.purchase.fields.availableQuantity"),
                    FieldType = "text",
                    Width = "100px"
                });
            }


            //add field 采购数量Header
            model.PurchaseProductListHead.Add(new TableOptionsModel
            {
                Field = "purchaseQuantity",
                Header = purchase.PurchaseStatus == PurchaseStatus.ToBePurchased ? "申购数量" : "采购数量",
                FieldType = "text",
                Width = "100px"
            });

            // Lines of 3, 5 and 2 give 10, which the Excel export writes into its total row.
            model.TotalQuantity =
                purchaseProductList.Sum(pp => pp.PurchaseQuantity);

            //add field 入库数量Header
            if (purchase.PurchaseStatus == PurchaseStatus.PartReturned && !forExcel)
            {
                model.PurchaseProductListHead.Add(new TableOptionsModel
                {
                    Field = "inStorageQuantity",
                    Header = await _localizationService.GetResourceAsync("purchases.purchase.fields.inStorageQuantity"),
                    FieldType = "text",
                    Width = "100px"
                });
            }

            // The display-field factory receives isFormQuery as the inverse of forExcel, so the
            // two flags always differ here.
            var isFormQuery = !forExcel;
            model.PurchaseProductList = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(productDisplayFieldPagedListModel,
                    purchaseProductList, ProductDisplayFieldType.PurchaseList, isFormQuery, forExcel);
            //产品列表数据
            await PreparePictureListAsync(model, purchase);

            return model;
        }

        /// <summary>
        /// Builds a summary model over several purchases of one category: company, joined contract
        /// batches, preparer and date for the header, then a grid with the category's display
        /// fields plus purchaseQuantity. With merge, lines of the same product collapse into one
        /// row whose quantity is their sum.
        /// </summary>
        public virtual async Task<PurchaseSummaryDetailModel> PreparePurchaseSummaryDetailModelAsync(
            PurchaseSummaryDetailModel model,
            IList<PurchaseProduct> purchaseProductList, int[] purchaseIds, bool merge = false, bool forExcel = false)
        {
            // The preparer is the current work-context user, not the auth-service user the export
            // methods print at the foot of the sheet.
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();
            var productCategory = await _productCategoryService.GetEntityByIdAsync(model.ProductCategoryId);

            string orderNos = "";
            int storeId = 0;
            // Ids that find no purchase are skipped. The store comes from the first found purchase
            // with a non-zero StoreId, and each found purchase appends its contract batch followed
            // by a comma.
            foreach (var id in purchaseIds)
            {
                var purchaseList = await _purchaseService.GetEntityByIdAsync(id);
                if(purchaseList != null)
                {
                    if (storeId == 0)
                        storeId = purchaseList.StoreId;

                    // For purchases whose batches are A1 and B2 the string becomes "A1,B2,", and
                    // TrimEnd removes the trailing comma when OrderNos is set.
                    orderNos = orderNos + (await _contractService.GetEntityByIdAsync(purchaseList.ContractId)).ContractBatch + ",";
                }
            }

            model.Name = productCategory.Name;
            model.SystemName = productCategory.SystemName;
            // The resource text is used as a format string, with the localized category name as
            // argument {0}.
            model.PanelHeadTitle = 
                string.Format(await _localizationService.GetResourceAsync("purchases.purchase.summarize.panelHeadTitle"), 
                await _localizationService.GetLocalizedAsync(productCategory, x => x.Name));
            // A missing store leaves CompanyName null through ?.; with no purchase found, storeId
            // stays 0.
            model.CompanyName = (await _storeService.GetStoreByIdAsync(storeId))?.CompanyName;
            model.OrderNos = orderNos.TrimEnd(',');
            model.PreparedByRealname = currentUserinfo.Realname;
            // The date is the server's local date in yyyy-MM-dd form, not any purchase's creation
            // date.
            model.CreatedDate = DateTime.Now.ToString("yyyy-MM-dd");

            // The whole list is wrapped as a single page (index 0, size int.MaxValue) so the
            // display-field factory renders every line.
            var purchaseProductPagedList =
                new PagedList<PurchaseProduct>(purchaseProductList, 0, int.MaxValue);


            // Merging keeps the first line seen for each ProductId and adds later quantities to
            // it: P1 x3, P2 x1, P1 x5 becomes P1 x8, P2 x1. The kept line is the caller's own
            // PurchaseProduct object, so its PurchaseQuantity is changed in place.
            if (merge)
            {
                var list = new List<PurchaseProduct>();
                foreach (var purchaseProduct in purchaseProductList)
                {
                    if (list.Find(p => p.ProductId == purchaseProduct.ProductId) == null)
                    {
                        list.Add(purchaseProduct);
                    }
                    else
                    {
                        list.Find(p => p.ProductId == purchaseProduct.ProductId).PurchaseQuantity +=
                            purchaseProduct.PurchaseQuantity;
                    }
                }
                // The merged list replaces the unmerged page built above.
                purchaseProductPagedList = new PagedList<PurchaseProduct>(list, 0, int.MaxValue);
            }
            var productDisplayFieldPagedListModel = new ProductDisplayFieldPagedListModel()
            {
                Page = 1,
                ProductCategoryId = productCategory.Id
            };




            // purchaseQuantity is appended last, which the summary exports rely on to place the
            // total under it.
            model.PurchaseProductListHead = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(productCategory.Id, ProductDisplayFieldType.PurchaseList);

            model.PurchaseProductListHead.Add(new TableOptionsModel
            {
                Field = "purchaseQuantity",
                Header = "采购数量",
                FieldType = "text",
                Width = "100px"
            });

            var isFormQuery = !forExcel;
            // merge is passed on to the display-field factory as well.
            model.PurchaseProductList = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(productDisplayFieldPagedListModel,
                    purchaseProductPagedList, ProductDisplayFieldType.PurchaseList, isFormQuery, forExcel, merge);

            return model;
        }

        /// <summary>
        /// Exports one purchase to an .xlsx copied from the template and returns its site-relative
        /// path, or an empty string when the grid has fewer than three columns. The sheet keeps the
        /// title in row 1, company and batch in row 2, headers in row 3, data from row 4, then
        /// total, description and signature rows after the data.
        /// </summary>
        public virtual async Task<string> ExportToExcelAsync(Purchase purchase)
        {
            // forExcel leaves out the on-screen quantity columns, so the last header is
            // purchaseQuantity.
            var model = await PreparePurchaseDetailModelAsync(null, purchase, forExcel: true);

            var productCategory = await _productCategoryService.GetEntityByIdAsync(purchase.ProductCategoryId);
            // The preparer printed on the sheet is the auth-service user.
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();
            // The stamp is yyMMdd followed by hours, minutes, seconds and hundredths of a second.
            var fileName = $"{productCategory.Name}采购单_{(await _contractService.GetEntityByIdAsync(purchase.ContractId)).ContractBatch}_{DateTime.Now.ToString("yyMMddHHmmssff")}.xlsx";

            var columnLength = model.PurchaseProductListHead.Count;
            // The layout below splits the width into halves and thirds; with fewer than three
            // columns thirdLength would be 0. No file is written in that case.
            if (columnLength < 3)
            {
                return "";
            }

            // The cast requires DataSource to be a List<Dictionary<string, object>>; any other
            // type throws InvalidCastException.
            var dataList = (List<Dictionary<string, object>>)model.PurchaseProductList.DataSource;


            // MapPath turns the app-relative ~ path into a physical path. The template file is
            // only read; the result is saved under a new name in the temp folder.
            var templateFilePath = CommonHelper.DefaultFileProvider.MapPath(@"~/uploadfile/template/purchase.xlsx");


            var newFilePath = CommonHelper.DefaultFileProvider.MapPath(@"~/uploadfile/temp/" + fileName);
            // The package is disposed by the using block after SaveAs.
            using (var package = new ExcelPackage(new FileInfo(templateFilePath)))
            {
                // Only the first worksheet of the template is filled.
                var sheet = package.Workbook.Worksheets[0];

                //插入行/列
                sheet.InsertColumn(2, columnLength - 2, 2);
                if (dataList.Count > 1)
                {
                    // Row 4 is the first data row. For N rows, N - 1 rows styled like row 4 are
                    // inserted, so data fills rows 4 to N + 3 and the footer rows shift down; with
                    // zero or one row nothing is inserted.
                    sheet.InsertRow(4, dataList.Count - 1, 4);
                }

                //塞入数据
                var column = 1;

                //表头
                foreach (var column_header in model.PurchaseProductListHead)
                {
                    // Headers go into row 3 in list order, starting at column 1.
                    sheet.Cells[3, column].Value = column_header.Header;
                    column++;
                }

                //数据
                var row = 4;

                foreach (var dict in dataList)
                {
                    column = 1;
                    foreach (var column_header in model.PurchaseProductListHead)
                    {
                        // Cells are filled by header Field, and a row without that key shows "-".
                        // Every data row gets a height of 24.
                        sheet.Cells[row, column].Value = dict.ContainsKey(column_header.Field) ? dict[column_header.Field] : "-";
                        sheet.Row(row).Height = 24;
                        column++;
                    }
                    row++;
                }

                //塞入描述
                sheet.Cells[1, 1].Value = string.Format("{0}采购单", productCategory.Name);
                
                //两端公司名字和合同号
                var userHalfLegth = columnLength % 2 == 0 ? columnLength / 2 : columnLength / 2 + 1;
                sheet.Cells[2, 1, 2, userHalfLegth].Merge = true;
                sheet.Cells[2, userHalfLegth + 1, 2, columnLength].Merge = true;
                sheet.Cells[2, 1].Value = $"单位名称：{(await _storeService.GetStoreByIdAsync(purchase.StoreId))?.CompanyName}";
                sheet.Cells[2, userHalfLegth + 1].Value = $"订单号：{(await _contractService.GetEntityByIdAsync(purchase.ContractId)).ContractBatch}";
                sheet.Cells[2, userHalfLegth + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;

                //塞入数量合计
                var rowNumber = dataList.Count + 4;
                sheet.Cells[rowNumber, 1, rowNumber, columnLength - 1].Merge = true;
                sheet.Cells[rowNumber, columnLength].Value = model.TotalQuantity;

                //备注
                rowNumber = dataList.Count + 5;
                sheet.Cells[rowNumber, 2, rowNumber, columnLength].Merge = true;
                sheet.Cells[rowNumber, 2].Value = purchase.Description;

                //制单人、业务员、下单日期
                var thirdLength = columnLength / 3;
                rowNumber = dataList.Count + 6;
                sheet.Cells[rowNumber, 1, rowNumber, thirdLength].Merge = true;
                sheet.Cells[rowNumber, thirdLength + 1, rowNumber, thirdLength * 2].Merge = true;
                sheet.Cells[rowNumber, columnLength - thirdLength + 1, rowNumber, columnLength].Merge = true;
                sheet.Cells[rowNumber, 1].Value = $"制单人：{currentUserinfo.Realname}";
                // The salesperson is the contract owner; a missing user leaves only the label.
                sheet.Cells[rowNumber, thirdLength + 1].Value = $"业务员：{(await _userinfoService.GetUserinfoByIdAsync((await _contractService.GetEntityByIdAsync(purchase.ContractId)).UserinfoId))?.Realname}";
                sheet.Cells[rowNumber, columnLength - thirdLength + 1].Value = $"下单日期：{purchase.CreatedUtc.UtcDateTimeToString()}";
                sheet.Cells[rowNumber, columnLength - thirdLength + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;


                //AutoFitColumns best-fit
                var singleLength = 6;
                var maxLength = 50;
                if (columnLength < 5)
                {
                    singleLength = 84 / columnLength;
                }
                sheet.Cells.AutoFitColumns(singleLength, maxLength);


                //Saving the Excel file to disk
                package.SaveAs(new FileInfo(newFilePath));
            }



            // A site-relative URL for the saved file, not the physical path.
            return $"/uploadfile/temp/{fileName}";
        }

        /// <summary>
        /// Summary export across several purchases of one category. The layout matches
        /// ExportToExcelAsync, with the joined batch numbers in place of one batch, an empty remark
        /// row, no salesperson text and the export time as the date.
        /// </summary>
        public virtual async Task<string> ExportSummarizeToExcelAsync(int categoryId, int[] purchaseIds, bool merge = false)
        {
            // Lines of all given purchases; the total is summed here before any merge, and merging
            // keeps the same sum.
            var purchaseProductList = await _purchaseProductService.GetListAsync(purchaseIds);

            var productCategory = await _productCategoryService.GetEntityByIdAsync(categoryId);
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();
            var fileName = $"{productCategory.Name}采购汇总单_{DateTime.Now.ToString("yyMMddHHmmss")}.xlsx";
            var totalQuantity =
                purchaseProductList.Sum(pp => pp.PurchaseQuantity);

            string orderNos = "";
            int storeId = 0;
            // Same store and batch gathering as the summary preparer; the OrderNos set here is
            // computed again inside PreparePurchaseSummaryDetailModelAsync.
            foreach (var id in purchaseIds)
            {
                var purchaseList = await _purchaseService.GetEntityByIdAsync(id);
                if (purchaseList != null)
                {
                    if (storeId == 0)
                        storeId = purchaseList.StoreId;

                    orderNos = orderNos + (await _contractService.GetEntityByIdAsync(purchaseList.ContractId)).ContractBatch + ",";
                }
            }

            var model =
                new PurchaseSummaryDetailModel()
                {
                    ProductCategoryId = categoryId,
                    OrderNos = orderNos.TrimEnd(',')
                };

            // forExcel is true, and the returned header list ends with purchaseQuantity.
            model = await PreparePurchaseSummaryDetailModelAsync(model, purchaseProductList, purchaseIds, merge, true);


            var columnLength = model.PurchaseProductListHead.Count;
            if (columnLength < 3)
            {
                return "";
            }

            // The rows come from the summary model and are merged already when merge is set.
            var dataList = (List<Dictionary<string, object>>)model.PurchaseProductList.DataSource;


            var templateFilePath = CommonHelper.DefaultFileProvider.MapPath(@"~/uploadfile/template/purchase.xlsx");


            var newFilePath = CommonHelper.DefaultFileProvider.MapPath(@"~/uploadfile/temp/" + fileName);
            using (var package = new ExcelPackage(new FileInfo(templateFilePath)))
            {
                var sheet = package.Workbook.Worksheets[0];

                //插入行/列
                sheet.InsertColumn(2, columnLength - 2, 2);
                if (dataList.Count > 1)
                {
                    // Same row insertion as the single export: N data rows occupy rows 4 to N + 3.
                    sheet.InsertRow(4, dataList.Count - 1, 4);
                }

                //塞入数据
                var column = 1;

                //表头
                foreach (var column_header in model.PurchaseProductListHead)
                {
                    sheet.Cells[3, column].Value = column_header.Header;
                    column++;
                }

                //数据
                var row = 4;

                foreach (var dict in dataList)
                {
                    column = 1;
                    foreach (var column_header in model.PurchaseProductListHead)
                    {
                        sheet.Cells[row, column].Value = dict.ContainsKey(column_header.Field) ? dict[column_header.Field] : "-";
                        sheet.Row(row).Height = 24;
                        column++;
                    }
                    row++;
                }

                //塞入描述
                sheet.Cells[1, 1].Value = $"{productCategory.Name}采购汇总单";

                //两端公司名字和合同号
                var userHalfLegth = columnLength % 2 == 0 ? columnLength / 2 : columnLength / 2 + 1;
                sheet.Cells[2, 1, 2, userHalfLegth].Merge = true;
                sheet.Cells[2, userHalfLegth + 1, 2, columnLength].Merge = true;
                sheet.Cells[2, 1].Value = $"单位名称：{(await _storeService.GetStoreByIdAsync(storeId))?.CompanyName}";
                // The joined contract batches, for example "A1,B2".
                sheet.Cells[2, userHalfLegth + 1].Value = $"订单号：{model.OrderNos}";
                sheet.Cells[2, userHalfLegth + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;


                //塞入数量合计
                var rowNumber = dataList.Count + 4;
                sheet.Cells[rowNumber, 1, rowNumber, columnLength - 1].Merge = true;
                // The total from the unmerged list, equal to the merged rows' sum.
                sheet.Cells[rowNumber, columnLength].Value = totalQuantity;

                //备注
                rowNumber = dataList.Count + 5;
                sheet.Cells[rowNumber, 2, rowNumber, columnLength].Merge = true;
                // The remark row is merged but left blank.
                sheet.Cells[rowNumber, 2].Value = "";

                //制单人、下单日期
                var thirdLength = columnLength / 3;
                rowNumber = dataList.Count + 6;
                sheet.Cells[rowNumber, 1, rowNumber, thirdLength].Merge = true;
                // The middle block is merged but receives no text in summaries.
                sheet.Cells[rowNumber, thirdLength + 1, rowNumber, thirdLength * 2].Merge = true;
                sheet.Cells[rowNumber, columnLength - thirdLength + 1, rowNumber, columnLength].Merge = true;
                sheet.Cells[rowNumber, 1].Value = $"制单人：{currentUserinfo.Realname}";
                // The date is the export time in UTC passed to UtcDateTimeToString, not a
                // purchase's creation date.
                sheet.Cells[rowNumber, columnLength - thirdLength + 1].Value = $"下单日期：{ DateTime.UtcNow.UtcDateTimeToString()}";
                sheet.Cells[rowNumber, columnLength - thirdLength + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;


                //AutoFitColumns best-fit
                var singleLength = 6;
                var maxLength = 50;
                if (columnLength < 5)
                {
                    singleLength = 84 / columnLength;
                }
                // Same width rule as the single export: minimum 6, or 84 / n below five columns.
                sheet.Cells.AutoFitColumns(singleLength, maxLength);


                //Saving the Excel file to disk
                package.SaveAs(new FileInfo(newFilePath));
            }



            return $"/uploadfile/temp/{fileName}";
        }

        /// <summary>
        /// 自定义导出
        /// </summary>
        /// <param name="purchase"></param>
        /// <param name="productCategory"></param>
        /// <returns></returns>
        public virtual async Task<string> ExportCustomToExcelAsync(Purchase purchase, ProductCategory productCategory)
        {
            //表头
            var headerData = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(productCategory.Id,
                 ProductDisplayFieldType.PurchaseList);
            //add field 采购数量Header
            headerData.Add(new TableOptionsModel
            {
                Field = "purchaseQuantity",
                Header = purchase.PurchaseStatus == PurchaseStatus.ToBePurchased ? "申购数量" : "采购数量",
                FieldType = "text",
                Width = "100px"
            });

            //数据
            var productDisplayFieldPagedListModel = new ProductDisplayFieldPagedListModel()
            {
                Page = 1,
                ProductCategoryId = productCategory.Id
            };

            // Reads all lines of the purchase as one page (index 0, size int.MaxValue).
            var purchaseProductList = await _purchaseProductService.GetPagedListAsync(purchase.Id, 0, int.MaxValue, false);
            // Rows come straight from the display-field factory with isFormQuery false and no
            // merge, without PreparePurchaseDetailModelAsync, so no pictures or detail header
            // fields are loaded.
            var model =
                    await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(productDisplayFieldPagedListModel,
                    purchaseProductList, ProductDisplayFieldType.PurchaseList, isFormQuery: false, forExcel: true, merge: false);


            // The total over every line read above.
            var totalQuantity = purchaseProductList.Sum(pp => pp.PurchaseQuantity);


            //制单人、文件名称
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();
            var fileName = $"{productCategory.Name}采购单_{(await _contractService.GetEntityByIdAsync(purchase.ContractId)).ContractBatch}_{DateTime.Now.ToString("yyMMddHHmmssff")}.xlsx";




            // The three-column check runs after rows and the file name are prepared; fewer than
            // three headers still returns "" with no file written.
            var columnLength = headerData.Count;
            if (columnLength < 3)
            {
                return "";
            }

            // The rows come from the factory's model itself rather than from a detail model's
            // PurchaseProductList.
            var dataList = (List<Dictionary<string, object>>)model.DataSource;


            var templateFilePath = CommonHelper.DefaultFileProvider.MapPath(@"~/uploadfile/template/purchase.xlsx");


            var newFilePath = CommonHelper.DefaultFileProvider.MapPath(@"~/uploadfile/temp/" + fileName);
            using (var package = new ExcelPackage(new FileInfo(templateFilePath)))
            {
                var sheet = package.Workbook.Worksheets[0];

                //插入行/列
                sheet.InsertColumn(2, columnLength - 2, 2);
                if (dataList.Count > 1)
                {
                    sheet.InsertRow(4, dataList.Count - 1, 4);
                }

                //塞入数据
                var column = 1;

                //表头
                foreach (var column_header in headerData)
                {
                    sheet.Cells[3, column].Value = column_header.Header;
                    column++;
                }

                //数据
                var row = 4;

                foreach (var dict in dataList)
                {
                    column = 1;
                    foreach (var column_header in headerData)
                    {
                        sheet.Cells[row, column].Value = dict.ContainsKey(column_header.Field) ? dict[column_header.Field] : "-";
                        sheet.Row(row).Height = 24;
                        column++;
                    }
                    row++;
                }

                //塞入描述
                sheet.Cells[1, 1].Value = string.Format("{0}采购单", productCategory.Name);

                //两端公司名字和合同号
                var userHalfLegth = columnLength % 2 == 0 ? columnLength / 2 : columnLength / 2 + 1;
                sheet.Cells[2, 1, 2, userHalfLegth].Merge = true;
                sheet.Cells[2, userHalfLegth + 1, 2, columnLength].Merge = true;
                // The company comes from the purchase's own store, as in ExportToExcelAsync.
                sheet.Cells[2, 1].Value = $"单位名称：{(await _storeService.GetStoreByIdAsync(purchase.StoreId))?.CompanyName}";
                sheet.Cells[2, userHalfLegth + 1].Value = $"订单号：{(await _contractService.GetEntityByIdAsync(purchase.ContractId)).ContractBatch}";
                sheet.Cells[2, userHalfLegth + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;

                //塞入数量合计
                var rowNumber = dataList.Count + 4;
                sheet.Cells[rowNumber, 1, rowNumber, columnLength - 1].Merge = true;
                sheet.Cells[rowNumber, columnLength].Value = totalQuantity;

                //备注
                rowNumber = dataList.Count + 5;
                sheet.Cells[rowNumber, 2, rowNumber, columnLength].Merge = true;
                sheet.Cells[rowNumber, 2].Value = purchase.Description;

                //制单人、业务员、下单日期
                var thirdLength = columnLength / 3;
                rowNumber = dataList.Count + 6;
                sheet.Cells[rowNumber, 1, rowNumber, thirdLength].Merge = true;
                sheet.Cells[rowNumber, thirdLength + 1, rowNumber, thirdLength * 2].Merge = true;
                sheet.Cells[rowNumber, columnLength - thirdLength + 1, rowNumber, columnLength].Merge = true;
                sheet.Cells[rowNumber, 1].Value = $"制单人：{currentUserinfo.Realname}";
                sheet.Cells[rowNumber, thirdLength + 1].Value = $"业务员：{(await _userinfoService.GetUserinfoByIdAsync((await _contractService.GetEntityByIdAsync(purchase.ContractId)).UserinfoId))?.Realname}";
                sheet.Cells[rowNumber, columnLength - thirdLength + 1].Value = $"下单日期：{purchase.CreatedUtc.UtcDateTimeToString()}";
                sheet.Cells[rowNumber, columnLength - thirdLength + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;


                //AutoFitColumns best-fit
                var singleLength = 11;
                var maxLength = 50;
                if (columnLength < 6)
                {
                    singleLength = 84 / columnLength;
                }
                sheet.Cells.AutoFitColumns(singleLength, maxLength);


                //Saving the Excel file to disk
                package.SaveAs(new FileInfo(newFilePath));
            }



            return $"/uploadfile/temp/{fileName}";
        }

        /// <summary>
        /// 自定义统计导出
        /// </summary>
        /// <param name="productCategoryId"></param>
        /// <param name="purchaseIds"></param>
        /// <param name="merge"></param>
        /// <returns></returns>
        public virtual async Task<string> ExportCustomSummarizeToExcelAsync(int productCategoryId,
            int[] purchaseIds, bool merge = false)
        {
            // Lines of all given purchases, summed below before any merge.
            var purchaseProductList = await _purchaseProductService.GetListAsync(purchaseIds);

            var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();
            var fileName = $"{productCategory.Name}采购汇总单_{DateTime.Now.ToString("yyMMddHHmmss")}.xlsx";
            var totalQuantity =
                purchaseProductList.Sum(pp => pp.PurchaseQuantity);

            string orderNos = "";
            int storeId = 0;
            foreach (var id in purchaseIds)
            {
                var purchaseList = await _purchaseService.GetEntityByIdAsync(id);
                if (purchaseList != null)
                {
                    if (storeId == 0)
                        storeId = purchaseList.StoreId;

                    orderNos = orderNos + (await _contractService.GetEntityByIdAsync(purchaseList.ContractId)).ContractBatch + ",";
                }
            }

            var model =
                new PurchaseSummaryDetailModel()
                {
                    ProductCategoryId = productCategoryId,
                    OrderNos = orderNos.TrimEnd(',')
                };

            // Headers and rows are built by the summary preparer with forExcel set, as in
            // ExportSummarizeToExcelAsync.
            model = await PreparePurchaseSummaryDetailModelAsync(model, purchaseProductList, purchaseIds, merge, true);


            var columnLength = model.PurchaseProductListHead.Count;
            if (columnLength < 3)
            {
                return "";
            }

            var dataList = (List<Dictionary<string, object>>)model.PurchaseProductList.DataSource;


            var templateFilePath = CommonHelper.DefaultFileProvider.MapPath(@"~/uploadfile/template/purchase.xlsx");


            var newFilePath = CommonHelper.DefaultFileProvider.MapPath(@"~/uploadfile/temp/" + fileName);
            using (var package = new ExcelPackage(new FileInfo(templateFilePath)))
            {
                var sheet = package.Workbook.Worksheets[0];

                //插入行/列
                sheet.InsertColumn(2, columnLength - 2, 2);
                if (dataList.Count > 1)
                {
                    sheet.InsertRow(4, dataList.Count - 1, 4);
                }

                //塞入数据
                var column = 1;

                //表头
                foreach (var column_header in model.PurchaseProductListHead)
                {
                    sheet.Cells[3, column].Value = column_header.Header;
                    column++;
                }

                //数据
                var row = 4;

                foreach (var dict in dataList)
                {
                    column = 1;
                    foreach (var column_header in model.PurchaseProductListHead)
                    {
                        sheet.Cells[row, column].Value = dict.ContainsKey(column_header.Field) ? dict[column_header.Field] : "-";
                        sheet.Row(row).Height = 24;
                        column++;
                    }
                    row++;
                }

                //塞入描述
                sheet.Cells[1, 1].Value = $"{productCategory.Name}采购汇总单";

                //两端公司名字和合同号
                var userHalfLegth = columnLength % 2 == 0 ? columnLength / 2 : columnLength / 2 + 1;
                sheet.Cells[2, 1, 2, userHalfLegth].Merge = true;
                sheet.Cells[2, userHalfLegth + 1, 2, columnLength].Merge = true;
                // A storeId of 0 when no purchase was found; ?. then leaves the company text empty
                // if no store is returned.
                sheet.Cells[2, 1].Value = $"单位名称：{(await _storeService.GetStoreByIdAsync(storeId))?.CompanyName}";
                sheet.Cells[2, userHalfLegth + 1].Value = $"订单号：{model.OrderNos}";
                sheet.Cells[2, userHalfLegth + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;


                //塞入数量合计
                var rowNumber = dataList.Count + 4;
                sheet.Cells[rowNumber, 1, rowNumber, columnLength - 1].Merge = true;
                // The total goes under the last header, purchaseQuantity.
                sheet.Cells[rowNumber, columnLength].Value = totalQuantity;

                //备注
                rowNumber = dataList.Count + 5;
                sheet.Cells[rowNumber, 2, rowNumber, columnLength].Merge = true;
                sheet.Cells[rowNumber, 2].Value = "";

                //制单人、下单日期
                var thirdLength = columnLength / 3;
                rowNumber = dataList.Count + 6;
                sheet.Cells[rowNumber, 1, rowNumber, thirdLength].Merge = true;
                sheet.Cells[rowNumber, thirdLength + 1, rowNumber, thirdLength * 2].Merge = true;
                sheet.Cells[rowNumber, columnLength - thirdLength + 1, rowNumber, columnLength].Merge = true;
                sheet.Cells[rowNumber, 1].Value = $"制单人：{currentUserinfo.Realname}";
                sheet.Cells[rowNumber, columnLength - thirdLength + 1].Value = $"下单日期：{ DateTime.UtcNow.UtcDateTimeToString()}";
                sheet.Cells[rowNumber, columnLength - thirdLength + 1].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;


                //AutoFitColumns best-fit
                var singleLength = 11;
                var maxLength = 50;
                if (columnLength < 6)
                {
                    singleLength = 84 / columnLength;
                }
                sheet.Cells.AutoFitColumns(singleLength, maxLength);


                //Saving the Excel file to disk
                package.SaveAs(new FileInfo(newFilePath));
            }



            return $"/uploadfile/temp/{fileName}";
        }

        #endregion

        #region PreparePrivate Methods

        /// <summary>
        /// 生成图片
        /// </summary>
        /// <param name="model"></param>
        /// <param name="purchase"></param>
        /// <returns></returns>
        private async Task PreparePictureListAsync(PurchaseDetailModel model, Purchase purchase)
        {
            // Picture mappings attached to this purchase entity.
            var pictures = await _pictureMappingService.GetListAsync(purchase);

            // Each mapping becomes a tuple of URL, file name, MIME type, alt text and title, in
            // mapping order; the picture is fetched once per property, four lookups per mapping.
            model.PictureList = await pictures.SelectAwait(async op => (
                await _pictureService.GetPictureUrlAsync(op.PictureId),
                (await _pictureService.GetPictureByIdAsync(op.PictureId)).Filename,
                (await _pictureService.GetPictureByIdAsync(op.PictureId)).MimeType,
                (await _pictureService.GetPictureByIdAsync(op.PictureId)).AltAttribute,
                (await _pictureService.GetPictureByIdAsync(op.PictureId)).TitleAttribute)).ToListAsync();
        }

        /// <summary>
        /// Builds a one-column header list holding productNo with its localized header text; the
        /// result is the same for any arguments.
        /// </summary>
        private async Task<IList<TableOptionsModel>> PrepareCustomPurchaseListHead(Purchase purchase, string customType)
        {
            //表头
            var tableOptions = new List<TableOptionsModel>();
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "productNo",
                Header = await _localizationService.GetResourceAsync("products.product.fields.productNo"),
                FieldType = "text"
            });
            return tableOptions;
        }

        #endregion
    }
}
