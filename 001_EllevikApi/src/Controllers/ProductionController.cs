/*
 * Serves the production-task endpoints under api/pm/production. These cover list, detail and
 * summary views, Excel exports, and the writes that move a task to Processing or Completed. Read
 * endpoints resolve a category or task, then hand shaping to the production model factory. Write
 * endpoints load a Production by Gid or integer id and validate dates and quantities before any
 * write. They then update the task, its ProductionProduct lines, purchase requisitions, product
 * stock and, for the order's own category, the order status. Scheduling a task is what raises
 * requisitions, and the batch endpoints reuse the single-task actions by round-tripping each
 * task's Gid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Factories.PM;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models;
using Ellevik.Api.Models.PM;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.PM;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Core.Domain.Stores;
using Ellevik.Core.Utility;
using Ellevik.Services.Contracts;
using Ellevik.Services.Localization;
using Ellevik.Services.Orders;
using Ellevik.Services.PM;
using Ellevik.Services.Products;
using Ellevik.Services.Purchases;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework;
using fs = System.IO.File;
using Microsoft.AspNetCore.Mvc;
using OfficeOpenXml;
using Ellevik.Core.Domain;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace Ellevik.Api.Controllers
{
    /// <summary>
    /// Error, ErrorAsync, Success, CurrentUserinfo and CurrentStore are not declared in this class,
    /// so they come from BaseAuthorizeController or its bases; every action returns through one of
    /// those helpers or Json.
    /// </summary>
    [Route("api/pm/production")]
    [ApiController]
    public class ProductionController : BaseAuthorizeController
    {
        #region fild

        /// <summary>
        /// The constructor assigns each service once, and the actions only read these fields;
        /// productionModelFactory does the view-model building, the Excel exports and the warehouse
        /// movement run when a task is completed.
        /// </summary>
        private readonly IProductionService productionService;
        private readonly IProductionProductService productionProductService;
        private readonly IProductService productService;
        private readonly IProductBomService productBomService;
        private readonly IProductionTypeService productionTypeService;
        private readonly IProductCategoryService productCategoryService;
        private readonly IProductCategoryBomService categoryBomService;
        private readonly IContractService contractService;
        private readonly IOrderService orderService;
        private readonly IManufactureService manufactureService;
        private readonly IPurchaseService purchaseService;
        private readonly IPurchaseProductService purchaseProductService;
        private readonly ILocalizationService localizationService;
        private readonly IStoreContext storeContext;
        private readonly IProductionModelFactory productionModelFactory;

        #endregion fild

        #region Constructor

        public ProductionController(IProductionService productionService,
            IProductionProductService productionProductService,
            IProductService productService,
            IProductBomService productBomService,
            IProductionTypeService productionTypeService,
            IProductCategoryService productCategoryService,
            IProductCategoryBomService categoryBomService,
            IContractService contractService,
            IOrderService orderService,
            IManufactureService manufactureService,
            IPurchaseService purchaseService,
            IPurchaseProductService purchaseProductService,
            ILocalizationService localizationService,
            IStoreContext storeContext,
            IProductionModelFactory productionModelFactory)
        {
            this.productionService = productionService;
            this.productionProductService = productionProductService;
            this.productService = productService;
            this.productBomService = productBomService;
            this.productionTypeService = productionTypeService;
            this.productCategoryService = productCategoryService;
            this.categoryBomService = categoryBomService;
            this.contractService = contractService;
            this.orderService = orderService;
            this.manufactureService = manufactureService;
            this.purchaseService = purchaseService;
            this.purchaseProductService = purchaseProductService;
            this.localizationService = localizationService;
            this.storeContext = storeContext;
            this.productionModelFactory = productionModelFactory;
        }

        #endregion Constructor

        #region Method

        [HttpGet("Get")]
        public async Task<IActionResult> Get(string productionGid)
        {
            // ToGuid converts the Gid text; a Gid that matches no task yields null here, and the
            // action answers NotFound before reading any lines.
            var production = await productionService.GetProductionByGuidAsync(productionGid.ToGuid());
            if (production is null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            // Each column's data value must equal a property name in the anonymous row objects
            // built below (ProductNo, ProductName, SalesQuantity), because the client binds
            // columns to row fields by that key.
            var productionDetailTitleList = new List<DataTablesColumnModel>()
            {
                new DataTablesColumnModel { data = "ProductNo", title = "商品编号"},
                new DataTablesColumnModel { data = "ProductName", title = "商品名称"},
                new DataTablesColumnModel { data = "SalesQuantity", title = "数量"},
            };
            // Lines are loaded by the task's integer Id, not its Gid, and materialized so each can
            // be projected asynchronously below.
            var productionProductList = (await productionProductService.GetListAsync(production.Id)).ToList();
            var model = new
            {
                productionGid,
                planCompletedDate = HtmlExtensions.UtcDateTimeToString(production.PlannedCompletionUtcTime, false, "-"),
                titleList = productionDetailTitleList,
                rows = await productionProductList.SelectAwait(async pd =>
                {
                    // Each row looks up its product to show number and name. The quantity uses
                    // "#0.##", so 3 becomes "3", 12.5 becomes "12.5" and 0.456 rounds to "0.46".
                    return new
                    {
                        id = pd.Id,
                        ProductNo = (await productService.GetEntityByIdAsync(pd.ProductId)).ProductNo,
                        ProductName = (await productService.GetEntityByIdAsync(pd.ProductId)).ProductName,
                        SalesQuantity = pd.SalesQuantity.ToString("#0.##"),
                    };
                }).ToListAsync()
            };
            return Json(model);
        }

        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre(string s)
        {
            // The category is resolved by its system name s; its localized name is substituted
            // into the resource format string to build the panel header before the factory fills
            // in the rest of the model.
            var productCategory = await productCategoryService.GetProductCategoryBySystemNameAsync(s);
            var model = new ProductionListPreModel() {
                PanelHeadTitle = string.Format(await localizationService.GetResourceAsync("common.productionTask"), await localizationService.GetLocalizedAsync(productCategory, x => x.Name)) };
            model = await productionModelFactory.PrepareProductionListPreModelAsync(productCategory.Id, model);
            return Json(model);
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string s, int productionStatusId = 0, string searchText = "",int page = 1, int pageSize = 0)
        {
            // The category system name s scopes the list; an unknown name returns NotFound with a
            // resource key as the message.
            var productCategory = await productCategoryService.GetProductCategoryBySystemNameAsync(s);
            if (productCategory is null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "products.productCategory.name");
            }
            // The title is the category name followed by a fixed suffix, and the model is seeded
            // with the requested page before the query so PageIndex can be read from it.
            var model = new ProductionPagedListModel() { Title = $"{productCategory.Name}任务", Page = page };
            var currentStore = storeContext.GetCurrentStore();
            // The query is filtered by the current store, category, status id (0 is the default
            // passed when none is given) and search text. It sorts newest first by creation time
            // and receives model.PageIndex rather than the raw page number.
            var productions = await productionService.GetPagedListAsync(currentStore.Id, productCategory.Id, productionStatusId, searchText, model.PageIndex, pageSize, false, SortType.CreatedOnDesc);
            // Each row resolves its contract batch and category name with separate lookups. Times
            // are converted from UTC to local for display, and Gid uses the "N" format, 32 hex
            // digits without hyphens, the same form the batch actions pass back into the Gid-based
            // actions.
            model.DataSource = await productions.SelectAwait(async p => new
            {
                Id = p.Id.ToString(),
                Gid = p.Gid.ToString("N"),
                OrderNo = await contractService.GetEntityByIdAsync(p.ContractId).GetAsync(m => m.ContractBatch),
                ProductCategory = $"{await productCategoryService.GetEntityByIdAsync(p.ProductCategoryId).GetAsync(m => m.Name)}任务",
                CreatedTime = CommonHelper.UtcDateTimeToToLocalTime(p.CreatedUtc),
                PlannedCompletionUtcTime = CommonHelper.UtcDateTimeToToLocalTime(p.PlannedCompletionUtcTime),
                CompletionUtcTime = CommonHelper.UtcDateTimeToToLocalTime(p.CompletionUtcTime),
                Exported = p.Exported,
                ProductionStatus = p.ProductionStatus.GetDescription(),
            }).ToListAsync();
            // Paging totals are copied from the paged result after DataSource is set, so the rows
            // and the counts describe the same page.
            model.LoadPagedList(productions);
            return Json(model);
        }

        [HttpGet("detail/{gid}")]
        public async Task<IActionResult> GetDetail(string gid)
        {
            // The false flag is forwarded unchanged to the factory, which alone decides what it
            // switches in the detail model.
            var production = await productionService.GetProductionByGuidAsync(gid.ToGuid());
            if (production is null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            var model = new ProductionDetailModel();
            model = await productionModelFactory.PrepareProductionDetailModelAsync(model, production, false);
            return Json(model);
        }

        [HttpGet("summary")]
        public async Task<IActionResult> GetSummary(string s, string selectedIds, bool merge = false)
        {
            // The category from s becomes the summary model's ProductCategoryId; tasks themselves
            // are selected only by the ids below.
            var productCategory = await productCategoryService.GetProductCategoryBySystemNameAsync(s);
            if (productCategory is null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "products.productCategory.name");
            }
            var _strIds = selectedIds.Split(',');
            if (_strIds.Length == 0)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            // selectedIds must be integers separated by commas, for example "3,7,12" becomes [3,
            // 7, 12]; an empty entry or non-numeric text makes int.Parse throw instead of
            // returning an error response.
            var productionIds = Array.ConvertAll(_strIds, int.Parse);
            var productionProducts = await productionProductService.GetListAsync(productionIds);
            var model = new ProductionSummaryDetailModel() { ProductCategoryId = productCategory.Id };
            // Both the id array and the lines already loaded for those ids go to the factory, with
            // merge deciding whether it combines them.
            model = await productionModelFactory.PrepareProductionSummaryDetailModelAsync(model, productionIds, productionProducts, false, merge);
            return Json(model);
        }

        /// <summary>
        /// 设置计划完成日期
        /// </summary>
        /// <param name="productionGid"></param>
        /// <param name="planCompletedDate"></param>
        /// <returns></returns>
        [HttpGet("SetPlannedCompletionDate")]
        public async Task<IActionResult> SetPlannedCompletionDate(string productionGid, string planCompletedDate)
        {
            // Only a task still in Waitting can be scheduled, so a second call on the same task
            // fails with the not-operable error because the first call has already moved it to
            // Processing.
            var production = await productionService.GetProductionByGuidAsync(productionGid.ToGuid());
            if (production is null)
            {
                return Error(ResponseCode.NotFound, "信息不存在");
            }
            if (production.ProductionStatus != ProductionStatus.Waitting)
            {
                return Error(ResponseCode.InternalServerError, "当前生产任务不可操作");
            }
            // DateTime.TryParse uses the current culture, so the accepted date text depends on
            // server culture settings.
            if (!DateTime.TryParse(planCompletedDate, out var planCompleted))
            {
                return Error(ResponseCode.InternalServerError, "日期格式不正确");
            }
            if (planCompleted.EarlierThanToday())
            {
                return Error(ResponseCode.InternalServerError, "预计完成日期不能早于今天");
            }
            //是自产
            if ((await productionTypeService.GetEntityByIdAsync(production.ProductionTypeId)).SelfProduction)
            {
                // For a self-produced type, no requisition is raised for the task's own category.
                // Requisitions are generated for the purchased categories in its category BOM,
                // with quantities scaled from each task line through the product BOM.
                await CreatePurchaseByProduction(production, production.ProductCategoryId, false);
            }
            //外购则需要先去申购
            else
            {
                // For a bought-in type, one requisition per category and order covers the task's
                // own products. If one already exists for this category and order, nothing is
                // created, so rescheduling does not duplicate it.
                if (!await purchaseService.ExistPurchaseAsync(production.ProductCategoryId, production.OrderId))
                {
                    //创建申购单
                    var purchase = new Purchase
                    {
                        Gid = Guid.NewGuid(),
                        PurchaseNo = purchaseService.CreatePurchaseNo(production.ProductCategoryId),
                        UserinfoId = CurrentUserinfo.Id,
                        ProductCategoryId = production.ProductCategoryId,
                        ContractId = production.ContractId,
                        OrderId = production.OrderId,
                        PurchaseStatusId = (int)PurchaseStatus.ToBePurchased,
                        CreatedUtc = DateTime.UtcNow
                    };
                    // The lines below reference purchase.Id, so the requisition header is inserted
                    // before any line is built.
                    await purchaseService.InsertAsync(purchase);
                    var purchaseProducts = new List<PurchaseProduct>();
                    var productions = await productionProductService.GetListAsync(production.Id);
                    foreach (var productionProduct in productions)
                    {
                        // Each task line is bought as it is: the same product and order line, with
                        // SalesQuantity as the quantity to purchase.
                        purchaseProducts.Add(new PurchaseProduct
                        {
                            PurchaseId = purchase.Id,
                            ProductId = productionProduct.ProductId,
                            OrderProductId = productionProduct.OrderProductId,
                            PurchaseQuantity = productionProduct.SalesQuantity,
                        });
                    }
                    // A task without lines would leave a requisition with nothing to buy, so the
                    // header just inserted is deleted again in that case.
                    if (purchaseProducts.Count > 0)
                    {
                        await purchaseProductService.InsertAsync(purchaseProducts);
                    }
                    else
                    {
                        await purchaseService.DeleteAsync(purchase);
                    }
                }
            }
            // The task moves to Processing only after purchasing is settled; the parsed date is
            // stored as it was given.
            production.PlannedCompletionUtcTime = planCompleted;
            production.ProductionStatus = ProductionStatus.Processing;
            await productionService.UpdateAsync(production);
            // The order moves to Producing only when this task belongs to the order's own
            // category. Tasks for BOM sub-categories of the same order leave the order status
            // untouched.
            var order = await orderService.GetEntityByIdAsync(production.OrderId);
            if (order.ProductCategoryId == production.ProductCategoryId)
            {
                order.OrderStatus = OrderStatus.Producing;
                await orderService.UpdateAsync(order);
            }
            return Success();
        }

        /// <summary>
        /// 批量设置计划完成时间
        /// </summary>
        /// <param name="productionIds"></param>
        /// <param name="planCompletedDate"></param>
        /// <returns></returns>
        [HttpGet("BatchPlannedCompletionDate")]
        public async Task<IActionResult> BatchPlannedCompletionDate(string productionIds, string planCompletedDate)
        {
            // productionIds are integer task ids, not Gids, separated by commas; each entry must
            // parse as an int or int.Parse throws.
            var strIds = productionIds.Split(',');
            if (strIds.Length == 0)
            {
                return Error(ResponseCode.NotFound, "请先勾选生产任务");
            }
            // The date is validated once for the whole batch, so a bad or past date rejects the
            // request before any task is touched. A date for today with a time of day still
            // passes, because it compares later than DateTime.Today.
            if (!DateTime.TryParse(planCompletedDate, out var planCompleted))
            {
                return Error(ResponseCode.InternalServerError, "日期格式不正确");
            }
            if (DateTime.Compare(planCompleted, DateTime.Today) < 0)
            {
                return Error(ResponseCode.InternalServerError, "预计完成日期不能早于今天");
            }
            // Ids that match no task are skipped. Each task then goes through
            // SetPlannedCompletionDate, whose result is discarded, so a task that is not Waitting
            // stays unchanged while the batch still returns Success.
            foreach (var productionId in strIds)
            {
                var production = await productionService.GetEntityByIdAsync(int.Parse(productionId));
                if (production is null)
                    continue;
                await SetPlannedCompletionDate(production.Gid.ToString("N"), planCompletedDate);
            }
            return Success();
        }

        [HttpPost("PostOrderPurchasing")]
        public async Task<IActionResult> PostOrderPurchasing(OrderPurchasingModel model)
        {
            // The task is found by the Gid in the posted model; here the planned date is taken
            // from the model as well.
            var production = await productionService.GetProductionByGuidAsync(model.Gid.ToGuid());
            if (production is null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            if (!DateTime.TryParse(model.PlannedCompletionDate, out var planCompleted))
            {
                return Error(ResponseCode.InternalServerError, "日期格式不正确");
            }
            if (DateTime.Compare(planCompleted, DateTime.Today) < 0)
            {
                return Error(ResponseCode.InternalServerError, "预计完成日期不能早于今天");
            }
            // JsonData must be a JSON object from ProductionProduct id to planned quantity, for
            // example {"15": 4, "16": 0}. Every value is checked before any write, so one negative
            // value aborts with nothing changed.
            var dic = JsonConvert.DeserializeObject<Dictionary<int, decimal>>(model.JsonData);
            foreach (var kv in dic)
            {
                if (kv.Value < 0)
                {
                    return Error(ResponseCode.InternalServerError, "申购数量不能小于零");
                }
            }
            // Keys that are not lines of this task find no match and are ignored, so ids from
            // another task cannot change its lines.
            var productionDetailList = (await productionProductService.GetListAsync(production.Id)).ToList();
            foreach (var item in dic)
            {
                var productionDetail = productionDetailList.Find(pd => pd.Id == item.Key);
                if (productionDetail is not null)
                {
                    productionDetail.PlanQuantity = item.Value;
                    await productionProductService.UpdateAsync(productionDetail);
                }
            }
            //创建申购单
            var purchase = new Purchase
            {
                PurchaseNo = DateTime.Now.ToString("yyMMddHHmmss"),
                UserinfoId = CurrentUserinfo.Id,
                ContractId = production.ContractId,
                OrderId = production.OrderId,
                StoreId = production.StoreId,
                ProductCategoryId = production.ProductCategoryId,
                PurchaseStatus = PurchaseStatus.ToBePurchased,
                CreatedUtc = DateTime.UtcNow
            };
            await purchaseService.InsertAsync(purchase);
            var purchaseProducts = new List<PurchaseProduct>();
            // Lines are built from every line of the task, not only those in JsonData. A line
            // absent from the posted data keeps its earlier PlanQuantity and is still added with
            // that quantity.
            foreach (var productionDetail in productionDetailList)
            {
                purchaseProducts.Add(new PurchaseProduct
                {
                    PurchaseId = purchase.Id,
                    ProductId = productionDetail.ProductId,
                    OrderProductId = productionDetail.OrderProductId,
                    PurchaseQuantity = productionDetail.PlanQuantity,
                });
            }
            await purchaseProductService.InsertAsync(purchaseProducts);

            // The planned date is turned back into text and converted to UTC by
            // StringToUtcDateTime before it is stored, and the task then moves to Processing.
            production.PlannedCompletionUtcTime = planCompleted.ToString().StringToUtcDateTime();
            production.ProductionStatus = ProductionStatus.Processing;
            await productionService.UpdateAsync(production);
            return Success();
        }

        [HttpPost("PostOrderProducing")]
        public async Task<IActionResult> PostOrderProducing(OrderProducingModel model)
        {
            var production = await productionService.GetProductionByGuidAsync(model.Gid.ToGuid());
            if (production is null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            // ManufactureId names the production step being reported; an unknown id returns
            // NotFound before anything is parsed.
            var manufacture = await manufactureService.GetEntityByIdAsync(model.ManufactureId);
            if (manufacture is null)
            {
                return Error(ResponseCode.NotFound, "生产工序不存在");
            }
            // For a step whose ParentManufactureId is 0, every task of the same order whose
            // category appears in this category's BOM must already be Completed. BOM categories
            // with no task on the order are skipped.
            if (manufacture.ParentManufactureId == 0)
            {
                var productCategoryBomList = await categoryBomService.GetListAsync(production.ProductCategoryId);
                bool bomComplete = true;
                string notFinished = string.Empty;
                var productionList = (await productionService.GetListAsync(production.OrderId, null)).ToList();
                foreach (var productCategoryBom in productCategoryBomList)
                {
                    var productionBom = productionList.Find(p => p.ProductCategoryId == productCategoryBom.ProductCategoryId);
                    if (productionBom is null)
                        continue;
                    if (productionBom.ProductionStatus != ProductionStatus.Completed)
                    {
                        // Unfinished category names are joined with a full-width semicolon, so two
                        // unfinished categories A and B produce "A；B；" in the error.
                        notFinished += $"{(await productCategoryService.GetEntityByIdAsync(productionBom.ProductCategoryId)).Name}；";
                        bomComplete = false;
                    }
                }
                if (!bomComplete)
                {
                    return Error(ResponseCode.InternalServerError, $"请先完成BOM的生产任务：{notFinished}");
                }
            }
            // Both JSON strings must be non-blank before either is deserialized; otherwise the
            // request is rejected as missing production information.
            if (string.IsNullOrWhiteSpace(model.LockQuantityString) || string.IsNullOrWhiteSpace(model.ProductionLineString))
            {
                return Error(ResponseCode.NotFound, "请填写生产信息");
            }
            // LockQuantityString maps ProductionProduct id to quantity text; blank values mean no
            // quantity for that line and are skipped below, while non-numeric text makes
            // decimal.Parse throw.
            var dicLockQuantity = JsonConvert.DeserializeObject<Dictionary<int, string>>(model.LockQuantityString);

            var dicProductionLine = JsonConvert.DeserializeObject<Dictionary<int, string>>(model.ProductionLineString);
            // This first pass rejects any negative quantity before stock is read or written.
            foreach (var kv in dicLockQuantity)
            {
                if (!string.IsNullOrWhiteSpace(kv.Value))
                {
                    if (decimal.Parse(kv.Value) < 0)
                    {
                        return Error(ResponseCode.InternalServerError, "申购数量不能小于零");
                    }
                }
            }
            // This second pass checks locked stock for every line before anything moves, so a
            // shortage on any line aborts with no partial updates. For a BOM Number of 3 and a
            // quantity of 5, at least 15 must be locked, and a LockQuantity of 12 fails.
            if (manufacture.ParentManufactureId == 0)
            {
                foreach (var kv in dicLockQuantity)
                {
                    if (string.IsNullOrWhiteSpace(kv.Value))
                        continue;
                    var inStockQuantity = decimal.Parse(kv.Value);
                    var productionDetail = await productionProductService.GetEntityByIdAsync(kv.Key);
                    var productBomList = await productBomService.CalculateSubProductBomListAsync(productionDetail.ProductId);
                    var productList = (await productService.GetListAsync(productBomList.Select(pb => pb.ProductId).ToArray())).ToList();
                    foreach (var productBom in productBomList)
                    {
                        var product = productList.Find(p => p.Id == productBom.ProductId);
                        if (product is null || product.LockQuantity < productBom.Number * inStockQuantity)
                        {
                            var bomProduct = await productService.GetEntityByIdAsync(productBom.ProductId);
                            return Error(ResponseCode.InternalServerError, $"BOM商品编号:{bomProduct.ProductNo}的商品锁定库存不足");
                        }
                    }
                }
            }
            // This third pass writes for each non-blank line, still only for steps with
            // ParentManufactureId 0. It adds the quantity to InStockQuantity, releases Number
            // times quantity of each component's locked stock and puts the finished quantity into
            // stock. For other steps the action only validates and returns Success.
            foreach (var kv in dicLockQuantity)
            {
                if (manufacture.ParentManufactureId == 0)
                {
                    if (string.IsNullOrWhiteSpace(kv.Value))
                        continue;
                    var inStockQuantity = decimal.Parse(kv.Value);
                    var productionDetail = await productionProductService.GetEntityByIdAsync(kv.Key);
                    productionDetail.InStockQuantity += inStockQuantity;
                    await productionProductService.UpdateAsync(productionDetail);
                    var productBomList = await productBomService.CalculateSubProductBomListAsync(productionDetail.ProductId);
                    foreach (var productBom in productBomList)
                    {
                        //取消预留
                        await productService.OutLockStockAsync(productBom.ProductId, productBom.Number * inStockQuantity);
                    }
                    await productService.InStockAsync(productionDetail.ProductId, inStockQuantity);
                }
            }
            return Success();
        }

        /// <summary>
        /// 设置实际完成日期
        /// </summary>
        /// <param name="productionGid"></param>
        /// <param name="completedDate"></param>
        /// <returns></returns>
        [HttpGet("SetCompletedDate")]
        public async Task<IActionResult> SetCompletedDate(string productionGid, string completedDate)
        {
            // No status check is made here; the task is found by Gid and the date checks follow.
            var production = await productionService.GetProductionByGuidAsync(productionGid.ToGuid());
            if (production is null)
            {
                return Error(ResponseCode.NotFound, "信息不存在");
            }
            if (!DateTime.TryParse(completedDate, out var cel))
            {
                return Error(ResponseCode.InternalServerError, "日期格式不正确");
            }
            // The completion date may not be later than today. A bare date for today parses to
            // midnight and passes, while the same day with a time of day compares later than
            // DateTime.Today and is rejected.
            if (DateTime.Compare(cel, DateTime.Today) > 0)
            {
                return Error(ResponseCode.InternalServerError, "实际完成日期不能晚于今天");
            }
            // The factory's warehouse movement for the task runs before the task is marked
            // Completed, so the movement happens even though the status write follows it.
            await productionModelFactory.OutAndInWarehouseAsync(production.Id);
            // The original date text, not the parsed value, is converted to UTC for storage.
            production.CompletionUtcTime = completedDate.StringToUtcDateTime();
            production.ProductionStatus = ProductionStatus.Completed;
            await productionService.UpdateAsync(production);
            // Only a task of the order's own category advances the order, here to the state after
            // production is completed; sub-category tasks leave it unchanged.
            var order = await orderService.GetEntityByIdAsync(production.OrderId);
            if (order.ProductCategoryId == production.ProductCategoryId)
            {
                order.OrderStatus = OrderStatus.CompletedProductionCollectingAndAwaitingProductAllocation;
                await orderService.UpdateAsync(order);
            }
            return Success();
        }

        /// <summary>
        /// 批量设置实际完成日期
        /// </summary>
        /// <param name="productionIds"></param>
        /// <param name="completedDate"></param>
        /// <returns></returns>
        [HttpGet("BatchCompletedDate")]
        public async Task<IActionResult> BatchCompletedDate(string productionIds, string completedDate)
        {
            // As in the planned-date batch, ids are integer task ids, and the date is validated
            // once before any task is processed.
            var strIds = productionIds.Split(',');
            if (strIds.Length == 0)
            {
                return Error(ResponseCode.NotFound, "请先勾选生产任务");
            }
            if (!DateTime.TryParse(completedDate, out var cel))
            {
                return Error(ResponseCode.InternalServerError, "日期格式不正确");
            }
            if (DateTime.Compare(cel, DateTime.Today) > 0)
            {
                return Error(ResponseCode.InternalServerError, "实际完成日期不能晚于今天");
            }
            // Missing ids are skipped. Each task runs SetCompletedDate and its result is
            // discarded, so individual failures do not stop the loop and the batch reports
            // Success.
            foreach (var productionId in strIds)
            {
                var production = await productionService.GetEntityByIdAsync(int.Parse(productionId));
                if (production is null)
                    continue;
                await SetCompletedDate(production.Gid.ToString("N"), completedDate);
            }
            return Success();
        }

        /// <summary>
        /// 已完成
        /// </summary>
        /// <param name="productionGid"></param>
        /// <returns></returns>
        [HttpGet("CompletedProduction")]
        public async Task<IActionResult> CompletedProduction(string productionGid)
        {
            // This path completes a task from stock. It requires stock for every line and
            // completed BOM sub-category tasks, then locks the stock and marks the task Completed
            // with the current time.
            var production = await productionService.GetProductionByGuidAsync(productionGid.ToGuid());
            if (production is null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            // Statuses at or after Completed in the enum order are rejected, which covers a task
            // already completed as well as any later status.
            if (production.ProductionStatus >= ProductionStatus.Completed)
            {
                return Error(ResponseCode.NotFound, "错误：任务已完成或取消");
            }
            var adequateStock = true;
            var productionDetailList = (await productionProductService.GetListAsync(production.Id)).ToList();
            // A task with no lines cannot be completed, because there would be nothing to check or
            // lock.
            if (productionDetailList.Count == 0)
            {
                return Error(ResponseCode.NotFound, "任务明细不存在");
            }
            var productIds = productionDetailList.Select(op => op.ProductId).ToArray();
            var products = (await productService.GetListAsync(productIds)).ToList();
            // All lines are checked before the error is raised: a line passes when SalesQuantity
            // does not exceed the product's Quantity, so 10 needed against 8 in stock fails.
            foreach (var productionDetail in productionDetailList)
            {
                var product = products.Find(p => p.Id == productionDetail.ProductId);
                if (productionDetail.SalesQuantity > product.Quantity)
                {
                    adequateStock = false;
                }
            }
            if (!adequateStock)
            {
                return Error(ResponseCode.InternalServerError, "库存数量不足");
            }
            //验证分类BOM生产完成状态
            var categoryBomList = await categoryBomService.GetListAsync(production.ProductCategoryId);
            var productionList = (await productionService.GetListAsync(production.OrderId, null)).ToList();
            // BOM sub-category tasks of the same order must all be Completed; categories with no
            // task on the order are skipped, as in PostOrderProducing.
            foreach (var productCategoryBom in categoryBomList)
            {
                var productionBom = productionList.Find(p => p.ProductCategoryId == productCategoryBom.ProductCategoryId);
                if (productionBom is null)
                    continue;
                if (productionBom.ProductionStatus != ProductionStatus.Completed)
                {
                    return Error(ResponseCode.InternalServerError, $"请先完成BOM的生产任务");
                }
            }
            // Stock is locked per line for its SalesQuantity, and the line records the same amount
            // as LockQuantity; all lines are then saved in one update call.
            foreach (var productionDetail in productionDetailList)
            {
                //锁定库存材料
                await productService.LockStockAsync(productionDetail.ProductId, productionDetail.SalesQuantity);
                productionDetail.LockQuantity = productionDetail.SalesQuantity;
            }
            await productionProductService.UpdateAsync(productionDetailList);
            // Both the planned and the actual completion time are set to the current UTC time, so
            // a task completed this way shows the same value for both.
            production.PlannedCompletionUtcTime = DateTime.UtcNow;
            production.CompletionUtcTime = DateTime.UtcNow;
            production.ProductionStatus = ProductionStatus.Completed;
            await productionService.UpdateAsync(production);
            return Success();
        }

        [HttpGet("setexported")]
        public async Task<IActionResult> SetExported(string productionIds)
        {
            // Ids are integer task ids separated by commas; each must parse as an int, and ids
            // that match no task are skipped.
            var strIds = productionIds.Split(',');
            if (strIds.Length == 0)
            {
                return Error(ResponseCode.NotFound, "请勾选需要标识的信息");
            }
            foreach (var productionId in strIds)
            {
                var production = await productionService.GetEntityByIdAsync(int.Parse(productionId));
                if (production is null)
                    continue;
                // The flag is only ever set to true here, and each task is saved with its own
                // update call.
                production.Exported = true;
                await productionService.UpdateAsync(production);
            }
            return Success();
        }

        [HttpGet("export/{gid}")]
        public async Task<IActionResult> Export(string gid)
        {
            var production = await productionService.GetProductionByGuidAsync(gid.ToGuid());
            if (production is null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            // The factory writes the workbook and returns its file name; the URL is the store's
            // Url with that name appended directly, so any path separator has to come from one of
            // the two.
            var fileName = await productionModelFactory.ExportToExcelAsync(production);
            var url = CurrentStore.Url + fileName;
            return Json(url);
        }

        [HttpGet("ExportSummarize")]
        public async Task<IActionResult> ExportSummarize(string s, string selectedIds, bool merge = false)
        {
            // The category from s scopes the export, while selectedIds, parsed as in GetSummary,
            // pick the tasks.
            var productCategory = await productCategoryService.GetProductCategoryBySystemNameAsync(s);
            if (productCategory is null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "products.productCategory.name");
            }
            var _strIds = selectedIds.Split(',');
            if (_strIds.Length == 0)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            var productionIds = Array.ConvertAll(_strIds, int.Parse);

            var productions = await productionProductService.GetListAsync(productionIds);

            // The factory receives the category id, the parsed ids and the merge flag and builds
            // the workbook itself.
            var fileName = await productionModelFactory.ExportSummarizeToExcelAsync(productCategory.Id, productionIds, merge);

            var url = CurrentStore.Url + fileName;
            return Json(url);
        }

        [HttpGet("exportcustom/{gid}")]
        public async Task<IActionResult> ExportCustom(string gid, string saoType)
        {
            var production = await productionService.GetProductionByGuidAsync(gid.ToGuid());
            if (production is null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            // saoType is passed through to the factory unchanged, and the result is returned
            // through Success rather than Json as in Export.
            var url = await productionModelFactory.ExportCustomToExcelAsync(production, saoType);
            return Success(url);
        }
        [HttpGet("exportCustomSummarize")]
        public async Task<IActionResult> ExportCustomSummarize(string s, string selectedIds, string saoType, bool merge = false)
        {
            // Same category lookup and id parsing as ExportSummarize, with saoType forwarded and
            // the factory's result returned through Success.
            var productCategory = await productCategoryService.GetProductCategoryBySystemNameAsync(s);
            if (productCategory is null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "products.productCategory.name");
            }
            var _strIds = selectedIds.Split(',');
            if (_strIds.Length == 0)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            var productionIds = Array.ConvertAll(_strIds, int.Parse);

            var fileName = await productionModelFactory.ExportCustomSummarizeToExcelAsync(productCategory.Id, productionIds, saoType, merge);

            return Success(fileName);
        }

        #endregion Method

        #region Utilities

        private IList<ProductionProduct> CreateProductionDetailByRecursive(List<ProductBom> allProductBomList, List<Production> productionList, List<Product> productList,
            List<ProductionProduct> productionProductList, ProductionProduct parentProductionProduct)
        {
            var childProductBomList = allProductBomList.FindAll(pb => pb.ParentProductId == parentProductionProduct.ProductId);
            foreach (var productBom in childProductBomList)
            {
                if (productList.Find(pt => pt.Id == productBom.ProductId) is not null)//判断是否为产品,不是则丢弃(材料或虚拟)
                {
                    var production = productionList.Find(p => p.ProductCategoryId == productList.Find(pt => pt.Id == productBom.ProductId)?.ProductCategoryId);//分类BOM对应
                    if (production is not null)
                    {
                        var productionProduct = new ProductionProduct
                        {
                            ProductionId = production.Id,
                            ProductId = productBom.ProductId,
                            OrderProductId = parentProductionProduct.OrderProductId,
                            SalesQuantity = parentProductionProduct.SalesQuantity * productBom.Number,
                        };
                        productionProductList.Add(productionProduct);
                        CreateProductionDetailByRecursive(allProductBomList, productionList, productList, productionProductList, productionProduct);
                    }
                }
            }
            return productionProductList;
        }

        /// <summary>
        /// Raises purchase requisitions for the purchased categories in the category BOM of
        /// categoryId, using the lines of the given task. It recurses into ConfigItem categories
        /// with fromConfigItem set to true.
        /// </summary>
        private async Task CreatePurchaseByProduction(Production production, int categoryId, bool fromConfigItem = false)
        {
            var categoryBomList = await categoryBomService.GetListAsync(categoryId);
            foreach (var productCategoryBom in categoryBomList)
            {
                // The category's stock classification is loaded for each category BOM entry; only
                // Purchase categories get a requisition at this level.
                if ((await productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId)).StockClassificationStatus == StockClassificationStatus.Purchase)
                {
                    // Category BOM entries flagged BasicConfig never get a requisition here.
                    if (productCategoryBom.BasicConfig)
                        continue;
                    // At most one requisition exists per category and order, so an existing one
                    // for this category and order is left as it is and nothing is added to it.
                    if (await purchaseService.ExistPurchaseAsync(productCategoryBom.ProductCategoryId, production.OrderId))
                        continue;
                    //创建申购单
                    var purchase = new Purchase
                    {
                        Gid = Guid.NewGuid(),
                        PurchaseNo = purchaseService.CreatePurchaseNo(productCategoryBom.ProductCategoryId),
                        UserinfoId = CurrentUserinfo.Id,
                        ProductCategoryId = productCategoryBom.ProductCategoryId,
                        ContractId = production.ContractId,
                        OrderId = production.OrderId,
                        PurchaseStatusId = (int)PurchaseStatus.ToBePurchased,
                        Description = production.Description,
                        StoreId = production.StoreId,
                        CreatedUtc = DateTime.UtcNow
                    };
                    await purchaseService.InsertAsync(purchase);
                    var purchaseProducts = new List<PurchaseProduct>();
                    // The lines always come from the task passed in, even in recursive calls for a
                    // ConfigItem category.
                    var productionProducts = await productionProductService.GetListAsync(production.Id);
                    foreach (var productionProduct in productionProducts)
                    {
                        // The product BOM row is found by category BOM id and task product. When
                        // fromConfigItem is true the lookup is skipped, productBom stays null, and
                        // the line adds nothing.
                        ProductBom productBom = null;
                        if (!fromConfigItem)
                        {
                            productBom = await productBomService.GetProductBomByCategoryBomIdAsync(productCategoryBom.Id, productionProduct.ProductId);
                        }
                        // A BOM row with Number 0 is skipped. Otherwise the quantity scales with
                        // the task line, so a SalesQuantity of 4 and a Number of 2.5 buy 10 of the
                        // BOM product.
                        if (productBom is not null && productBom.Number != 0)
                        {
                            purchaseProducts.Add(new PurchaseProduct
                            {
                                PurchaseId = purchase.Id,
                                ProductId = productBom.ProductId,
                                OrderProductId = productionProduct.OrderProductId,
                                PurchaseQuantity = productionProduct.SalesQuantity * productBom.Number,
                            });
                        }
                    }
                    // When no task line produced a purchase line, the requisition header just
                    // inserted is deleted, so no empty requisition remains.
                    if (purchaseProducts.Count > 0)
                    {
                        await purchaseProductService.InsertAsync(purchaseProducts);
                    }
                    else
                    {
                        await purchaseService.DeleteAsync(purchase);
                    }
                }
                // A ConfigItem category is descended into with its own category BOM, looking for
                // purchased categories below it for the same task and order.
                if ((await productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId)).StockClassificationStatus == StockClassificationStatus.ConfigItem)
                {
                    await CreatePurchaseByProduction(production, productCategoryBom.ProductCategoryId, true);
                }
            }
        }

        #endregion Utilities
    }
}
