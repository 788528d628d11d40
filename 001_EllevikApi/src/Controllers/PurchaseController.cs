/*
 * Endpoints serve purchase orders. They show a purchase and its product lines and list purchases
 * of a product category for the current store. They move a purchase from ToBePurchased to
 * Committed to Completed, set an order's supervisor completion date, and export single or
 * summarized purchases to Excel. Most endpoints first resolve a purchase by guid or a product
 * category by system name and return an error when it is missing. The model building and file
 * export are handed to the purchase factory. The summary endpoints take a comma-separated list of
 * integer ids plus a merge flag, which are passed on to the factory unchanged.
 */
using Ellevik.Api.Models;
using Ellevik.Api.Models.Purchases;
using Ellevik.Api.Factories.Purchases;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;
using Ellevik.Services.Purchases;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using Ellevik.Core;
using Ellevik.Services.Media;
using Ellevik.Core.Domain.Stores;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core.Enums;
using Ellevik.Services.Security;
using System.Linq.Expressions;
using Ellevik.Services.Orders;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Controllers;

/// <summary>
/// 采购相关接口
/// </summary>
[Route("api/purchases/[controller]")]
[ApiController]
public class PurchaseController : BaseAuthorizeController
{
    /// <summary>
    /// Services are set once by the constructor and only read afterwards.
    /// </summary>
    private readonly IProductCategoryService _productCategoryService;
    private readonly IPurchaseService _purchaseService;
    private readonly IPurchaseProductService _purchaseProductService;
    private readonly IOrderService _orderService;
    private readonly IProductService _productService;
    private readonly ILocalizationService _localizationService;
    private readonly IStoreContext _storeContext;
    private readonly IPurchaseFactory _purchaseFactory;

    public PurchaseController(IProductCategoryService productCategoryService,
        IPurchaseService purchaseService,
        IPurchaseProductService purchaseProductService,
        IOrderService orderService,
        IProductService productService,
        ILocalizationService localizationService,
        IStoreContext storeContext,
        IPurchaseFactory purchaseFactory)
    {
        this._productCategoryService = productCategoryService;
        this._purchaseService = purchaseService;
        this._purchaseProductService = purchaseProductService;
        this._orderService = orderService;
        this._productService = productService;
        this._localizationService = localizationService;
        this._storeContext = storeContext;
        this._purchaseFactory = purchaseFactory;
    }

    /// <summary>
    /// 采购单信息
    /// </summary>
    [HttpGet("{purchaseGuid}")]
    public async Task<IActionResult> Get(string purchaseGuid, int type = 0, int costCurrencyId = 0)
    {
        //validate
        var purchase = await _purchaseService.GetPurchaseByGuidAsync(purchaseGuid.ToGuid());
        if (purchase == null)
            //No purchase found with the specified id
            return Error(ResponseCode.NotFound, "对象不存在");

        // Page 0 with a size of int.MaxValue loads every line of the purchase as a single page.
        var purchaseProducts = await _purchaseProductService.GetPagedListAsync(purchase.Id, 0, int.MaxValue, false);

        // type and costCurrencyId are echoed from the query, with 0 by default, so the factory can
        // use them when it fills the lines.
        var model = new PurchaseProductPagedListModel()
        {
            Gid = purchase.Gid.ToString("N"),
            ProductCategoryId = purchase.ProductCategoryId,
            PlannedCompletionDate = HtmlExtensions.UtcDateTimeToString(purchase.PlannedCompletionDateUtc),
            Type = type,
            CostCurrencyId = costCurrencyId
        };
        model = await _purchaseFactory.PreparePurchaseProductPagedListModelAsync(model, purchaseProducts);

        return Json(model);
    }

    /// <summary>
    /// 提交采购单
    /// </summary>
    [HttpPost("StartPurchase")]
    public async Task<IActionResult> StartPurchase(PurchaseProductPagedListModel model)
    {
        var sourceEntity = await _purchaseService.GetPurchaseByGuidAsync(model.Gid.ToGuid());
        if (sourceEntity == null)
            return Error(ResponseCode.NotFound, "采购单不存在");
        // Submitting is allowed only from ToBePurchased. A second submit or a stale page gets the refresh
        // message, so ToBePurchased to Committed happens once.
        if (sourceEntity.PurchaseStatus != PurchaseStatus.ToBePurchased)
            return Error(ResponseCode.NotFound, "采购单状态不匹配，请刷新重试");

        // DateTime.TryParse reads the text with the current culture, and the result has no UTC
        // kind.
        if (!DateTime.TryParse(model.PlannedCompletionDate, out DateTime plannedCompletionDateUtc))
            return Error(ResponseCode.BadRequest, "日期格式不正确");
        // The parsed value is compared with DateTime.Today, the server's local date. Compare
        // returns 0 for today, so today is accepted and yesterday is rejected.
        if (DateTime.Compare(plannedCompletionDateUtc, DateTime.Today) < 0)
            return Error(ResponseCode.BadRequest, "预计完成日期不能早于今天");

        // The current user is recorded as the one who submitted the purchase.
        sourceEntity.PurchaseUserinfoId = CurrentUserinfo.Id;
        // The parsed date is turned back into text and passed through StringToUtcDateTime, so the
        // stored value follows that helper's conversion.
        sourceEntity.PlannedCompletionDateUtc = plannedCompletionDateUtc.ToString().StringToUtcDateTime();
        sourceEntity.PurchaseStatus = PurchaseStatus.Committed;

        await _purchaseService.UpdateAsync(sourceEntity);

        return Success();
    }

    /// <summary>
    /// 采购单商品列表
    /// </summary>
    [HttpGet("Get2")]
    public async Task<IActionResult> Get2(string purchaseGuid)
    {
        //validate
        var purchase = await _purchaseService.GetPurchaseByGuidAsync(purchaseGuid.ToGuid());
        if (purchase == null)
            //No purchase found with the specified id
            return Error(ResponseCode.NotFound, "对象不存在");

        // These are column definitions for a DataTables grid. data names the row field that fills
        // a column, and title is the header text.
        List<DataTablesColumnModel> purchaseProductTitleList = new List<DataTablesColumnModel>()
        {
            new DataTablesColumnModel()
            {
                data = "ProductNo",
                title = "商品编号"
            },
            new DataTablesColumnModel()
            {
                data = "ProductName",
                title = "商品名称"
            },
            new DataTablesColumnModel()
            {
                data = "PurchaseQuantity",
                title = "采购数量"
            }
        };
        // All lines of the purchase are loaded, with no paging.
        var purchaseProducts = (await _purchaseProductService.GetListAsync(purchase.Id)).ToList();

        var model = new
        {
            purchaseGuid = purchaseGuid,
            plannedCompletionDate = HtmlExtensions.UtcDateTimeToString(purchase.PlannedCompletionDateUtc),
            gridHeader = purchaseProductTitleList,
            purchaseProducts = await purchaseProducts.SelectAwait(async pd =>
            {
                var purchaseProductId = pd.Id;
                // Each line looks up its product by ProductId to get the number and name.
                var productNo = (await _productService.GetEntityByIdAsync(pd.ProductId)).ProductNo;
                var productName = (await _productService.GetEntityByIdAsync(pd.ProductId)).ProductName;
                // "#0.##" keeps at least one integer digit and at most two decimals, so 3 becomes
                // "3" and 2.456 becomes "2.46".
                var purchaseQuantity = pd.PurchaseQuantity.ToString("#0.##");
                // The undecided quantity is what has not yet been stored: 10 purchased with 4 in
                // storage gives "6".
                var unDecidedQuantity = (pd.PurchaseQuantity - pd.InStorageQuantity).ToString("#0.##");
                return new
                {
                    id = purchaseProductId,
                    productNo,
                    productName,
                    purchaseQuantity,
                    unDecidedQuantity
                };
            }).ToListAsync()
        };

        return Json(model);
    }

    /// <summary>
    /// 采购单列表
    /// </summary>
    [HttpGet("listpre")]
    public async Task<IActionResult> GetListPre(string s)
    {
        // The panel title is a localized format string with the category's localized name put in
        // at {0}.
        var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
        var model = new PurchaseListPreModel
        {
            PanelHeadTitle = string.Format(await _localizationService.GetResourceAsync("purchases.purchase.panelHeadTitle"), await _localizationService.GetLocalizedAsync(productCategory, x => x.Name))
        };
        // The factory fills the rest of the model from the category id.
        model = await _purchaseFactory.PreparePurchaseListPreModelAsync(productCategory.Id, model);

        return Json(model);
    }

    /// <summary>
    /// 采购单列表
    /// </summary>
    [HttpGet("list")]
    public async Task<IActionResult> GetList(
        // product category name
        string s,
        int purchaseStatusId = 0,
        string searchText = "",
        int page = 1,
        int pageSize = 0)
    {
        //validate
        var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
        if (productCategory == null)
            //No product category found with the specified system name
            return await ErrorAsync(ResponseCode.NotFound, "products.productCategory.name");
        // Only Page goes into the model; pageSize is passed straight to the service.
        var model = new PurchasePagedListModel { Page = page };

        // The listing is limited to the current store as well as to the category.
        var store = _storeContext.GetCurrentStore();
        var purchases = await _purchaseService.GetPagedListAsync(storeId: store.Id,
            productCategoryId: productCategory.Id,
            purchaseStatusId: purchaseStatusId,
            searchText: searchText,
            pageIndex: model.PageIndex,
            pageSize: pageSize);

        var preparedPurchasePagedListModel = await _purchaseFactory.PreparePurchasePagedListModelAsync(model, purchases);
        // The title uses the category's Name as stored, followed by a fixed suffix.
        preparedPurchasePagedListModel.Title = string.Format("{0}采购单", productCategory.Name);

        return Json(preparedPurchasePagedListModel);
    }

    /// <summary>
    /// 采购单明细
    /// </summary>
    [HttpGet("detail/{gid}")]
    public async Task<IActionResult> GetDetail(string gid)
    {
        //validate
        var purchase = await _purchaseService.GetPurchaseByGuidAsync(gid.ToGuid());
        if (purchase == null)
            return Error(ResponseCode.NotFound, "对象不存在");

        var detail = await _purchaseFactory.PreparePurchaseDetailModelAsync(null, purchase);

        return Json(detail);
    }

    /// <summary>
    /// 采购单汇总
    /// </summary>
    [HttpGet("summary")]
    public async Task<IActionResult> GetSummaryDetail(string s, string selectedIds, bool merge = false)
    {
        //validate
        var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
        if (productCategory == null)
            //No product category found with the specified system name
            return await ErrorAsync(ResponseCode.NotFound, "products.productCategory.name");

        // "3,7,12" splits into three pieces that become [3, 7, 12]. int.Parse throws
        // FormatException for any piece that is not an integer, such as the empty piece a trailing
        // comma leaves.
        var strArray = selectedIds.Split(',');
        if (strArray.Length == 0)
        {
            return Error(ResponseCode.NotFound, "对象不存在");
        }
        var ids = Array.ConvertAll(strArray, int.Parse);
        var purchaseProducts = await _purchaseProductService.GetListAsync(ids);
        var model = new PurchaseSummaryDetailModel()
        {
            ProductCategoryId = productCategory.Id
        };
        // The loaded lines, the raw ids and the merge flag all go to the factory, which builds the
        // summary.
        model = await _purchaseFactory.PreparePurchaseSummaryDetailModelAsync(model, purchaseProducts, ids, merge);

        return Json(model);
    }

    /// <summary>
    /// 设置订单预计完成日期
    /// </summary>
    [HttpPost("Post")]
    public async Task<IActionResult> Post(PurchaseModel model)
    {
        // This endpoint updates an order, not a purchase: it sets the supervisor's planned
        // completion date.
        if (string.IsNullOrWhiteSpace(model.SupervisorPlannedCompletionDate))
        {
            return Error(ResponseCode.BadRequest, "请选择预计完成日期");
        }
        var supervisorPlannedCompletionDateUtc = model.SupervisorPlannedCompletionDate.StringToUtcDateTime();
        // The converted date is compared with the current UTC time.
        if (DateTime.Compare(supervisorPlannedCompletionDateUtc, DateTime.UtcNow) < 0)
        {
            return Error(ResponseCode.BadRequest, "预计完成日期不能早于今天");
        }

        var order = await _orderService.GetOrderByGuidAsync(model.Gid.ToGuid());
        if (order == null)
        {
            return Error(ResponseCode.NotFound, "对象不存在");
        }

        order.SupervisorPlannedCompletionDateUtc = supervisorPlannedCompletionDateUtc;
        // The order moves to DeterminingDeliveryTime whatever its earlier status was.
        order.OrderStatus = OrderStatus.DeterminingDeliveryTime;
        await _orderService.UpdateAsync(order);

        return Success();
    }

    /// <summary>
    /// 采购完成
    /// </summary>
    [HttpPost("CompletedPurchase")]
    public async Task<IActionResult> CompletedPurchase(PurchaseProductPagedListModel model)
    {
        var sourceEntity = await _purchaseService.GetPurchaseByGuidAsync(model.Gid.ToGuid());
        if (sourceEntity == null)
            return Error(ResponseCode.NotFound, "采购单不存在");
        // Only a Committed purchase can be completed, so ToBePurchased and Completed purchases are refused
        // here.
        if (sourceEntity.PurchaseStatus != PurchaseStatus.Committed)
            return Error(ResponseCode.NotFound, "采购单状态不匹配，请刷新重试");

        // When CompletedDate is blank, nothing is saved and Success is still returned.
        if (!string.IsNullOrWhiteSpace(model.CompletedDate))
        {
            if (!DateTime.TryParse(model.CompletedDate, out DateTime completionDateUtc))
                return Error(ResponseCode.BadRequest, "日期格式不正确");
            // A completion date after today is rejected; today and earlier dates are accepted.
            if (DateTime.Compare(completionDateUtc, DateTime.Today) > 0)
                return Error(ResponseCode.BadRequest, "完成日期不能晚于今天");

            if (sourceEntity.PurchaseStatus == PurchaseStatus.Committed)
            {
                // ToUniversalTime treats the parsed value, which has no UTC kind, as local time
                // and converts it to UTC before it is stored.
                sourceEntity.CompletionDateUtc = completionDateUtc.ToUniversalTime();
                sourceEntity.PurchaseStatus = PurchaseStatus.Completed;
                await _purchaseService.UpdateAsync(sourceEntity);
            }
        }
        return Success();
    }

    /// <summary>
    /// 导出采购单
    /// </summary>
    [HttpGet("export/{gid}")]
    public async Task<IActionResult> Export(string gid)
    {
        //validate
        var purchase = await _purchaseService.GetPurchaseByGuidAsync(gid.ToGuid());
        if (purchase == null)
            return Error(ResponseCode.NotFound, "对象不存在");

        //导出采购单
        var downloadUrl = await _purchaseFactory.ExportToExcelAsync(purchase);

        // The download url is returned through Json, while the custom exports wrap it in Success.
        return Json(downloadUrl);

    }

    /// <summary>
    /// 导出采购单汇总
    /// </summary> 
    [HttpGet("exportSummarize")]
    public async Task<IActionResult> ExportSummarize(string s, string selectedIds, bool merge = false)
    {
        //validate
        var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
        if (productCategory == null)
            //No product category found with the specified system name
            return await ErrorAsync(ResponseCode.NotFound, "products.productCategory.name");

        var strArray = selectedIds.Split(',');
        if (strArray.Length == 0)
        {
            return Error(ResponseCode.NotFound, "对象不存在");
        }
        var ids = Array.ConvertAll(strArray, int.Parse);

        // Only the category id, the ids and merge are passed; the factory loads the data itself.
        var downloadUrl = await _purchaseFactory.ExportSummarizeToExcelAsync(productCategory.Id, ids, merge);

        return Json(downloadUrl);
    }

    /// <summary>
    /// 自定义导出采购单
    /// </summary>
    [HttpGet("exportcustom/{gid}")]
    public async Task<IActionResult> ExportCustom(string gid, string s)
    {
        //validate
        var purchase = await _purchaseService.GetPurchaseByGuidAsync(gid.ToGuid());
        if (purchase == null)
            return Error(ResponseCode.NotFound, "对象不存在");
        var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
        if (productCategory == null)
            //No product category found with the specified system name
            return await ErrorAsync(ResponseCode.NotFound, "products.productCategory.name");

        //自定义导出采购单
        var downloadUrl = await _purchaseFactory.ExportCustomToExcelAsync(purchase, productCategory);

        return Success(downloadUrl);

    }

    /// <summary>
    /// 自定义导出采购单汇总
    /// </summary>
    [HttpGet("exportCustomSummarize")]
    public async Task<IActionResult> ExportCustomSummarize(string s, string selectedIds, bool merge = false)
    {
        //validate
        var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
        if (productCategory == null)
            //No product category found with the specified system name
            return await ErrorAsync(ResponseCode.NotFound, "products.productCategory.name");

        var strArray = selectedIds.Split(',');
        if (strArray.Length == 0)
        {
            return Error(ResponseCode.NotFound, "对象不存在");
        }
        var ids = Array.ConvertAll(strArray, int.Parse);

        //自定义导出采购单汇总
        var downloadUrl = await _purchaseFactory.ExportCustomSummarizeToExcelAsync(productCategory.Id, ids, merge);

        return Success(downloadUrl);
    }
}
