/*
 * Exposes HTTP endpoints that carry a shipment record for a contract through its life: creating or
 * editing it, attaching freight forwarders and their charges, loading order products into
 * containers, recording the loading date and confirming receipt. Most actions first look the
 * shipment up by its GUID and return NotFound when it is absent. Persistence goes through the
 * injected services, while the factories build the response models and also perform some of the
 * writes. The status starts at WaitingForLoading on creation, becomes Cleared in
 * SetExpectedLoadingDate or SubmitLoading, PendingReceipt in SetLoadingDate and Completed in
 * SetShippingDate. Saving a shipment also refreshes its receivable freight and the contract's
 * freight and premium figures, and recording the loading date pushes shipped quantities on to
 * order products and monthly customer statistics.
 */
using Ellevik.Api.Factories;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework;
using Ellevik.Api.Models.Shipments;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Domain.Security;
using Ellevik.Core;
using Ellevik.Services.Orders;
using Ellevik.Services.Shipments;
using Ellevik.Services.Common;
using Ellevik.Services.Customers;
using Ellevik.Services.Finance;
using Ellevik.Services.Media;
using Ellevik.Services.Security;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Services.Contracts;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Common;

namespace Ellevik.Api.Controllers.Ship
{
    /// <summary>
    /// Every action template, such as "{gid}", "list" or "SetLoadingDate", is appended to this
    /// prefix, so for example the list endpoint is api/ship/logistics/list.
    /// </summary>
    [Route("api/ship/logistics")]
    public class LogisticsController : BaseAuthorizeController
    {
        #region Fields

        /// <summary>
        /// The services read and write domain entities. The three factories at the end shape
        /// response models, but the container factory is also called for writes in SetLoadingDate
        /// and SetShippingDate.
        /// </summary>
        private readonly ILogisticsService _logisticsService;
        private readonly ILogisticsContainerService _logisticsContainerService;
        private readonly ILogisticsContainerProductService _logisticsContainerProductService;
        private readonly ILogisticsFreightForwarderMappingService _logisticsFreightForwarderMappingService;
        /// <summary>
        /// Used only in SetLoadingDate, to recompute the customer's statistics for the month of the
        /// loading date.
        /// </summary>
        private readonly ICustomerMonthlyRecordService _customerMonthlyRecordService;
        private readonly IPaymentService _paymentService;
        private readonly ICurrencyService _currencyService;
        private readonly IContractService _contractService;
        private readonly IOrderService _orderService;
        private readonly IContractLogService _contractLogService;
        private readonly IOrderProductService _orderProductService;
        private readonly IDocFileService _docFileService;
        private readonly IPermissionService _permissionService;
        /// <summary>
        /// The shipment factory builds the detail, edit, list-header and paged-list models returned
        /// by the Get* and list actions.
        /// </summary>
        private readonly ILogisticsFactory _logisticsFactory;
        /// <summary>
        /// The container factory supplies per-order-product shipped totals and updates order status
        /// and shipped quantities when loading or receipt is recorded.
        /// </summary>
        private readonly ILogisticsContainerFactory _logisticsContainerFactory;
        /// <summary>
        /// Supplies the freight forwarder list for GetConfirmreceipt, called with true when no
        /// mapping exists and with false otherwise.
        /// </summary>
        private readonly IFreightForwarderFactory _freightForwarderFactory;

        #endregion

        #region Ctor

        /// <summary>
        /// Stores each injected dependency as given. No null checks are made, so every field is
        /// assumed to be set for the life of the request.
        /// </summary>
        public LogisticsController(
            ILogisticsService logisticsService,
            ILogisticsContainerService logisticsContainerService,
            ILogisticsContainerProductService logisticsContainerProductService,
            ILogisticsFreightForwarderMappingService logisticsFreightForwarderMappingService,
            ICustomerMonthlyRecordService customerMonthlyRecordService,
            IPaymentService paymentService,
            ICurrencyService currencyService,
            IContractService contractService,
            IOrderService orderService,
            IContractLogService contractLogService,
            IOrderProductService orderProductService,
            IDocFileService docFileService,
            IPermissionService permissionService,
            ILogisticsFactory logisticsFactory,
            ILogisticsContainerFactory logisticsContainerFactory,
            IFreightForwarderFactory freightForwarderFactory
         )
        {
            _logisticsService = logisticsService;
            _logisticsContainerService = logisticsContainerService;
            _logisticsContainerProductService = logisticsContainerProductService;
            _logisticsFreightForwarderMappingService = logisticsFreightForwarderMappingService;
            _customerMonthlyRecordService = customerMonthlyRecordService;
            _paymentService = paymentService;
            _currencyService = currencyService;
            _contractService = contractService;
            _orderService = orderService;
            _contractLogService = contractLogService;
            _orderProductService = orderProductService;
            _docFileService = docFileService;
            _permissionService = permissionService;
            _logisticsFactory = logisticsFactory;
            _logisticsContainerFactory = logisticsContainerFactory;
            _freightForwarderFactory = freightForwarderFactory;
        }

        #endregion

        #region Get 操作

        /// <summary>
        /// 获得物流信息
        /// </summary>
        /// <param name="gid">物流uuid</param>
        /// <returns></returns>
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid)
        {
            // Missing shipments return NotFound with an empty message. GetDetail performs the same
            // lookup and model build, but reports the error through Error rather than ErrorAsync.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(gid.ToGuid());
            if (logistics == null)
            {
                return await ErrorAsync(Framework.Controllers.ResponseCode.NotFound, "");
            }
            // The first argument is passed as null, so the detail model is built from the shipment
            // entity alone.
            var model = await _logisticsFactory.PrepareLogisticsDetailModelAsync(null, logistics);
            return Json(model);
        }
        /// <summary>
        /// 创建或编辑物流信息
        /// </summary>
        /// <param name="logisticsGuid">物流uuid</param>
        /// <param name="contractGid">合同uuid</param>
        /// <returns></returns>
        [HttpGet("Get2")]
        public async Task<IActionResult> Get2(string logisticsGuid, string contractGid)
        {
            // This action only checks that the contract exists. Post2 also rejects a contract
            // flagged Deleted.
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }
            // The edit form is refused with a 500 and a prompt when the contract has no orders, or
            // when those orders have no products. A shipment therefore cannot be prepared for an
            // empty contract.
            var orderList = await _orderService.GetListByContractIdAsync(contract.Id);
            if (orderList.Count == 0)
            {
                return Error(Framework.Controllers.ResponseCode.InternalServerError, "请先添加合同订单信息");
            }
            // Products for all of the contract's orders are fetched in one call by passing every
            // order id together.
            var orderProductList = await _orderProductService.GetListByOrderIdsAsync(orderList.Select(o => o.Id).ToArray());
            if (orderProductList.ToList().Count == 0)
            {
                return Error(Framework.Controllers.ResponseCode.InternalServerError, "请先添加订单商品信息");
            }
            // A blank or whitespace logisticsGuid means create mode: logistics stays null and the
            // factory fills a fresh LogisticsModel that carries only the contract GID. A non-blank
            // GUID loads the existing shipment for editing. If that GUID is unknown, logistics is
            // also null.
            var logistics = string.IsNullOrWhiteSpace(logisticsGuid) ? null : await _logisticsService.GetLogisticsByGuidAsync(logisticsGuid.ToGuid());

            var model = await _logisticsFactory.PrepareLogisticsModelAsync(contractGid, new LogisticsModel(), logistics);

            return Json(model);
        }
        /// <summary>
        /// 添加或修改物流信息
        /// </summary>
        /// <param name="model">物流数据实体</param>
        /// <returns></returns>
        [HttpPost("Post2")]
        public async Task<IActionResult> Post2([FromForm] LogisticsModel model)
        {
            // The contract is resolved from the posted ContractGid. A missing or soft-deleted
            // contract stops the save before anything is written.
            var contract = await _contractService.GetContractByGuidAsync(model.ContractGid.ToGuid());
            if (contract == null || contract.Deleted)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "合同信息不存在");
            }
            // The posted Gid selects the branch: an unknown GUID creates a new shipment, and a
            // known one updates it in place.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(model.Gid.ToGuid());
            if (logistics == null)
            {
                // A new shipment gets a fresh GUID, the current user as owner, a number from
                // GenerateNewLogisticsNoAsync with prefix "N", a clearing status of
                // PendingClearance and a status of WaitingForLoading. DeliveryTypeId and the four
                // amount fields are read with .Value. Each must therefore be supplied, because
                // .Value on a null Nullable throws InvalidOperationException.
                logistics = new Core.Domain.Shipments.Logistics
                {
                    Gid = Guid.NewGuid(),
                    UserinfoId = CurrentUserinfo.Id,
                    ContractId = contract.Id,
                    LogisticsNo = await _logisticsService.GenerateNewLogisticsNoAsync("N"),
                    DeliveryTypeId = model.DeliveryTypeId.Value,
                    OrderShipDate = model.OrderShipDate.StringToUtcDateTime(),
                    CurrencyId = model.CurrencyId,
                    ReceivableFreight = model.ReceivableFreight.Value,
                    PlaceOfDispatch = model.PlaceOfDispatch,
                    PortOfDestination = model.PortOfDestination,
                    ShippingDays = model.ShippingDays,
                    LogisticsCompany = model.LogisticsCompany,
                    EstimatedFreight = model.EstimatedFreight.Value,
                    CurrencyIdOfInland = model.CurrencyIdOfInland,
                    EstimatedInland = model.EstimatedInland.Value,
                    EstimatedPremium = model.EstimatedPremium.Value,
                    Description = model.Description,
                    LogisticsClearingStatus = Core.Domain.Shipments.LogisticsClearingStatus.PendingClearance,
                    LogisticsStatus = LogisticsStatus.WaitingForLoading,
                    CreatedUtc = DateTime.UtcNow
                };
                // Uploaded files are stored only when a new shipment is a full container load and
                // at least one file is posted. The edit branch never touches files.
                if (logistics.DeliveryTypeId == (int)DeliveryType.FullContainerLoad && model.Files.Count > 0)
                {
                    //整柜用户上传文件到本地文件系统
                    foreach (var file in model.Files)
                    {
                        // If any upload returns null, the action returns a 500 before InsertAsync,
                        // so no shipment row is created.
                        var docFile = await _docFileService.InsertDocFileAsync(file);
                        if (docFile == null)
                        {
                            return await ErrorAsync(Framework.Controllers.ResponseCode.InternalServerError, "文件上传失败");
                        }
                        logistics.DocFileId = docFile.Id;
                    }
                }
                // Inserting here has to precede the forwarder-mapping, payment and contract calls
                // below, because they are keyed on logistics.Id.
                await _logisticsService.InsertAsync(logistics);
            }
            else
            {
                // Editing overwrites the same form fields that creation sets. The GUID, owner,
                // contract, shipment number, statuses and stored file id are left unchanged.
                logistics.DeliveryTypeId = model.DeliveryTypeId.Value;
                logistics.OrderShipDate = model.OrderShipDate.StringToUtcDateTime();
                logistics.CurrencyId = model.CurrencyId;
                logistics.ReceivableFreight = model.ReceivableFreight.Value;
                logistics.PlaceOfDispatch = model.PlaceOfDispatch;
                logistics.PortOfDestination = model.PortOfDestination;
                logistics.ShippingDays = model.ShippingDays;
                logistics.LogisticsCompany = model.LogisticsCompany;
                logistics.EstimatedFreight = model.EstimatedFreight.Value;
                logistics.CurrencyIdOfInland = model.CurrencyIdOfInland;
                logistics.EstimatedInland = model.EstimatedInland.Value;
                logistics.EstimatedPremium = model.EstimatedPremium.Value;
                logistics.Description = model.Description;
                await _logisticsService.UpdateAsync(logistics);
            }

            // Full and partial container loads take their forwarder ids from the posted list. Any
            // other delivery type is mapped to the single HK forwarder. Both paths pass the
            // shipment's freight and inland currency ids to InsertOrUpdateAsync.
            if (logistics.DeliveryTypeId == (int)DeliveryType.FullContainerLoad || logistics.DeliveryTypeId == (int)DeliveryType.PartialContainerLoad)
            {
                // Each posted Value is parsed with int.Parse, so a non-numeric entry throws
                // FormatException. For example, values "3" and "7" produce [3, 7].
                var freightForwarderIdList = Array.ConvertAll(model.FreightForwarderList.Select(m => m.Value).ToArray(), item => int.Parse(item));
                //创建或修改贷代信息
                await _logisticsFreightForwarderMappingService.InsertOrUpdateAsync(logistics.Id, freightForwarderIdList,
                                                                        logistics.CurrencyId, logistics.CurrencyIdOfInland);
            }
            else
            {
                //创建或修改贷代信息
                await _logisticsFreightForwarderMappingService.InsertOrUpdateAsync(logistics.Id, new int[] {(int)FreightForwarderType.HK },
                                                                       logistics.CurrencyId, logistics.CurrencyIdOfInland);
            }

            //创建或修改应收运保
            if (logistics.ReceivableFreight > 0)
            {
                var receivableFreightCurrency = await _currencyService.GetCurrencyByIdAsync(logistics.CurrencyId);
                // The receivable freight is converted from the shipment currency into the
                // contract's terms as amount × currency rate ÷ contract rate. For example, 1000 at
                // a currency rate of 7.2 against a contract rate of 1.0 stores 7200. A zero or
                // negative freight instead removes any existing receivable record.
                var receivableFreight = logistics.ReceivableFreight * receivableFreightCurrency.Rate / contract.Rate;
                await _paymentService.InsertOrUpdateReceivableFreightAsync(contract.Id, logistics.Id, receivableFreight);
            }
            else
            {
                //删除应收运保信息
                await _paymentService.DeleteReceivableFreightAsync(logistics.Id);
            }
            //生成合同利润统计信息
            await _contractService.CalculateFreightPremiumAsync(contract.Id);

            // The contract's freight and premium figures above are recalculated on every save,
            // whether the shipment was created or edited, before success is reported.
            return Success();
        }

        /// <summary>
        /// 待装柜|待报关|已报关|待收货|已完成
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre(int type = 0)
        {
            // The panel title comes from the same type code that later selects the list filter.
            // The default 0 covers the unfiltered view.
            var model = new LogisticsListPreModel()
            {
                PanelHeadTitle = await _logisticsFactory.GetLogisticsTypeNameAsync(type)
            };
            // The factory receives the model that already holds the title and returns the model to
            // send, which replaces the local reference.
            model = await _logisticsFactory.PrepareLogisticsListPreModelAsync(type, model);

            return Json(model);
        }
        /// <summary>
        /// 待装柜|待报关|已报关|待收货|已完成
        /// </summary>
        /// <param name="type"></param>
        /// <param name="searchText"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(int type = 0, string searchText = "", int page = 1, int pageSize = 0)
        {
            // Page and PageSize are copied in, and the service below is given model.PageIndex
            // rather than the raw page argument. pageSize defaults to 0.
            var model = new LogisticsPagedListModel { Page = page, PageSize = pageSize };

            // Holders of the ViewList permission on "logistics_pendingLoad" have 0 passed to the
            // paged query in place of their own user id. Everyone else is queried with their own
            // id.
            var hasAuth = await _permissionService.AuthorizeAsync("logistics_pendingLoad", PermissionType.ViewList);
            var userId = CurrentUserinfo.Id;
            if (hasAuth) userId = 0;
            int[]? logisticsStatusIds = null;
            // Type codes map to one status each: 1 WaitingForLoading, 2 PendingClearance, 3
            // Cleared, 4 PendingReceipt, 5 Completed. Type 0, or any other value, leaves
            // logisticsStatusIds null, so no status filter is passed.
            switch (type)
            {
                case 1:
                    logisticsStatusIds = new int[] { (int)LogisticsStatus.WaitingForLoading };
                    break;
                case 2:
                    logisticsStatusIds = new int[] { (int)LogisticsStatus.PendingClearance };
                    break;
                case 3:
                    logisticsStatusIds = new int[] { (int)LogisticsStatus.Cleared };
                    break;
                case 4:
                    logisticsStatusIds = new int[] { (int)LogisticsStatus.PendingReceipt };
                    break;
                case 5:
                    logisticsStatusIds = new int[] { (int)LogisticsStatus.Completed };
                    break;
                default:
                    break;
            }
            // The search text is passed through unchanged. An empty string is the default when no
            // search is given.
            var logisticsPagedList = await _logisticsService.GetPagedListAsync(userId, logisticsStatusIds, searchText,
                pageIndex: model.PageIndex, pageSize: model.PageSize);

            // The factory turns the service page into the response model, keeping the paging
            // values set above.
            model = await _logisticsFactory.PrepareLogisticsPagedListModelAsync(model, logisticsPagedList);

            return Json(model);
        }

        /// <summary>
        /// 根据物流guid删除物流信息
        /// </summary>
        /// <param name="logisticsGuid">物流uuid</param>
        /// <returns></returns>
        [HttpGet("Delete2")]
        public async Task<IActionResult> Delete2(string logisticsGuid)
        {
            // Deletion needs an existing shipment. An unknown GUID returns NotFound and nothing is
            // removed.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(logisticsGuid.ToGuid());
            if (logistics == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }
            // The shipment is deleted first. Its receivable freight is then removed using the id
            // still held on the in-memory entity.
            await _logisticsService.DeleteAsync(logistics);
            //删除应收运保信息
            await _paymentService.DeleteReceivableFreightAsync(logistics.Id);

            return Success();
        }

        #endregion

        #region 物流管理

        /// <summary>
        /// 获得物流信息
        /// </summary>
        /// <param name="gid">物流uuid</param>
        /// <returns></returns>
        [HttpGet("detail/{gid}")]
        public async Task<IActionResult> GetDetail(string gid)
        {
            // Same lookup and factory call as Get, under the detail/{gid} route.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(gid.ToGuid());
            if (logistics == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }

            // As in Get, the first factory argument is null.
            var model = await _logisticsFactory.PrepareLogisticsDetailModelAsync(null, logistics); ;

            return Json(model);
        }
        /// <summary>
        /// 获取预计装柜日期
        /// </summary>
        /// <param name="logisticsGuid"></param>
        /// <returns></returns>
        [HttpGet("GetExpectedLoadingDate")]
        public async Task<IActionResult> GetExpectedLoadingDate(string logisticsGuid)
        {
            // Only the three fields needed by the loading-date form are returned, as an anonymous
            // object.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(logisticsGuid.ToGuid());
            if (logistics == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }

            // ShippingDays and DeliveryTypeId are returned alongside the date so the caller
            // receives them with it.
            return Json(new { logistics.DeliveryTypeId, logistics.ShippingDays, logistics.ExpectedLoadingDate });
        }
        /// <summary>
        /// 设置预计装柜日期
        /// </summary>
        /// <param name="logisticsGuid"></param>
        /// <param name="expectedLoadingDate"></param>
        /// <returns></returns>
        [HttpGet("SetExpectedLoadingDate")]
        public async Task<IActionResult> SetExpectedLoadingDate(string logisticsGuid, DateTime expectedLoadingDate)
        {
            // An unknown shipment returns NotFound before the date is validated.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(logisticsGuid.ToGuid());
            if (logistics == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }
            // Dates for which EarlierThanToday is true are rejected.
            if (expectedLoadingDate.EarlierThanToday())
            {
                return Error(Framework.Controllers.ResponseCode.InternalServerError, "预计发货日期不能早于今天");
            }

            // Setting the expected date moves the shipment to Cleared, which is the same status
            // SubmitLoading sets.
            logistics.ExpectedLoadingDate = expectedLoadingDate;
            logistics.LogisticsStatus = LogisticsStatus.Cleared;
            logistics.ModifiedUtc = DateTime.UtcNow;
            await _logisticsService.UpdateAsync(logistics);

            // The contract log records the acting user and the date, formatted by DateTimeToString
            // with false as its second argument.
            _contractLogService.Information(logistics.ContractId, CurrentUserinfo.Id, $"安排发货：预计发货日期{HtmlExtensions.DateTimeToString(expectedLoadingDate, false)}");

            return Success();
        }
        /// <summary>
        /// 预装柜提交
        /// </summary>
        /// <param name="logisticsGuid"></param>
        /// <returns></returns>
        [HttpGet("SubmitLoading")]
        public async Task<IActionResult> SubmitLoading(string logisticsGuid)
        {
            // An unknown shipment returns NotFound.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(logisticsGuid.ToGuid());
            if (logistics == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }
            // Submission requires at least one container row for the shipment. Their products and
            // quantities are not checked here.
            var logisticsContainers = await _logisticsContainerService.GetListAsync(logistics.Id);
            if (logisticsContainers.Count == 0)
            {
                return Error(Framework.Controllers.ResponseCode.InternalServerError, "请先填写预装柜信息");
            }

            // The status becomes Cleared and ModifiedUtc is stamped before the log entry is
            // written.
            logistics.LogisticsStatus = LogisticsStatus.Cleared;
            logistics.ModifiedUtc = DateTime.UtcNow;
            await _logisticsService.UpdateAsync(logistics);

            _contractLogService.Information(logistics.ContractId, CurrentUserinfo.Id, $"预装柜提交");

            return Success();
        }
        /// <summary>
        /// 设置装柜日
        /// </summary>
        /// <param name="logisticsGuid"></param>
        /// <param name="loadingDate"></param>
        /// <returns></returns>
        [HttpGet("SetLoadingDate")]
        public async Task<IActionResult> SetLoadingDate(string logisticsGuid, DateTime loadingDate)
        {
            // An unknown shipment returns NotFound before any other check.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(logisticsGuid.ToGuid());
            if (logistics == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }
            // At least one container must exist before a loading date can be recorded.
            var logisticsContainers = await _logisticsContainerService.GetListAsync(logistics.Id);
            if (!logisticsContainers.Any())
            {
                return Error(Framework.Controllers.ResponseCode.InternalServerError, "请先添加装柜信息");
            }
            // Dates for which LaterThanToday is true are rejected.
            if (loadingDate.LaterThanToday())
            {
                return Error(Framework.Controllers.ResponseCode.InternalServerError, "实际发货日期不能晚于今天");
            }
            // Collects every container product changed in the first pass, so a later validation
            // failure can undo exactly those rows.
            var shippedLcps = new List<LogisticsContainerProduct>();
            // Resets each tracked row to 0 and saves it. Restoring 0 is correct because the first
            // pass only touches rows whose ShippedQuantity was 0.
            async Task RevertShippedQuantityAsync()
            {
                foreach (var lcp in shippedLcps)
                {
                    lcp.ShippedQuantity = 0;
                    await _logisticsContainerProductService.UpdateAsync(lcp);
                }
            }
            //FCL & LCL
            foreach (var lc in logisticsContainers)
            {
                // First pass: each container product with Quantity > 0 and nothing shipped yet is
                // saved with ShippedQuantity = Quantity. For example, Quantity 50 and Shipped 0
                // becomes 50, while Quantity 50 and Shipped 20 is left unchanged.
                var lcpList = await _logisticsContainerProductService.GetListAsync(lc.Id);
                foreach (var lcp in lcpList)
                {
                    if (lcp.Quantity > 0 && lcp.ShippedQuantity == 0)
                    {
                        lcp.ShippedQuantity = lcp.Quantity;
                        await _logisticsContainerProductService.UpdateAsync(lcp);
                        shippedLcps.Add(lcp);
                    }
                }
            }
            // Second pass: each container's products are reloaded. A container with no products,
            // or whose shipped quantities sum to 0 (for example, all its rows have Quantity 0),
            // reverts the first pass and fails the whole call.
            foreach (var lc in logisticsContainers)
            {
                var lcpList = await _logisticsContainerProductService.GetListAsync(lc.Id);
                if (lcpList.Count == 0 || lcpList.Sum(m => m.ShippedQuantity) == 0)
                {
                    await RevertShippedQuantityAsync();
                    return Error(Framework.Controllers.ResponseCode.InternalServerError, "请先添加装柜商品及数量信息");
                }
            }
            // The factory returns per-order-product totals for the shipment. If any
            // ShippedAmountQuantity exceeds the product's SalesQuantity, for example 120 shipped
            // against 100 sold, the first pass is reverted and an error is returned.
            var orderProductList = await _logisticsContainerFactory.GetContainerOrderProductByContractIdAsync(logistics, 0);
            foreach (var lcModel in orderProductList)
            {
                var orderProduct = await _orderProductService.GetEntityByIdAsync(lcModel.OrderProductId);
                if (lcModel.ShippedAmountQuantity > orderProduct.SalesQuantity)
                {
                    await RevertShippedQuantityAsync();
                    return Error(Framework.Controllers.ResponseCode.InternalServerError, "实际装柜商品数量不能大于订单数量");
                }
            }

            // Only after every check passes are the loading date and PendingReceipt status saved
            // on the shipment.
            logistics.LoadingDate = loadingDate;
            logistics.LogisticsStatus = LogisticsStatus.PendingReceipt;
            logistics.ModifiedUtc = DateTime.UtcNow;
            await _logisticsService.UpdateAsync(logistics);

            // Once the shipment is updated, the factory pushes the container quantities on to the
            // shipment's order products. The loop after it updates the order status for each
            // container.
            await _logisticsContainerFactory.SetOrderProductShippedQuantityAsync(logistics);

            foreach (var lc in logisticsContainers)
            {
                await _logisticsContainerFactory.SetLogisticsOrderStatusAsync(lc.Id); //更新LogisticsContainer装柜Order状态码
            }

            //更新按月统计客户订单发货数
            await _customerMonthlyRecordService.CalculateStatAsync(loadingDate.Year, loadingDate.Month,
                                await _contractService.GetEntityByIdAsync(logistics.ContractId).GetAsync(m => m.CustomerId));

            // The log entry records the loading date formatted without the second DateTimeToString
            // option.
            _contractLogService.Information(logistics.ContractId, CurrentUserinfo.Id, $"商品发货：发货日期{HtmlExtensions.DateTimeToString(loadingDate, false)}");

            return Success();
        }
        /// <summary>
        /// 获取贷代报关数据
        /// </summary>
        /// <param name="logisticsFreightForwarderId"></param>
        /// <returns></returns>
        [HttpGet("GetConfirmreceipt")]
        public async Task<IActionResult> GetConfirmreceipt(int logisticsFreightForwarderId)
        {
            // An unknown id, such as 0, means a new mapping. The response then carries zero ids,
            // the currency list and the forwarder list fetched with true.
            var logisticsFreightForwarder = await _logisticsFreightForwarderMappingService.GetEntityByIdAsync(logisticsFreightForwarderId);
            if (logisticsFreightForwarder == null)
            {
                var currencyList = await _currencyService.GetCurrencyListAsync();
                var freightForwarderList = await _freightForwarderFactory.GetFreightForwarderListAsync(true);
                return Json(new
                {
                    logisticsFreightForwarderId = 0,
                    freightForwarderId = 0,
                    currencyList,
                    freightForwarderList
                });
            }
            var currencyList2 = await _currencyService.GetCurrencyListAsync();
            // For an existing mapping, the parent shipment's status is read and returned as status
            // together with the stored charges.
            var logisticsStatusId = (await _logisticsService.GetEntityByIdAsync(logisticsFreightForwarder.LogisticsId)).LogisticsStatusId;
            // The forwarder list is fetched with false here, unlike the new-mapping branch above.
            var freightForwarderList2 = await _freightForwarderFactory.GetFreightForwarderListAsync(false);

            return Json(new
            {
                logisticsFreightForwarderId = logisticsFreightForwarder.Id,
                freightForwarderId = logisticsFreightForwarder.FreightForwarderId,
                freight = logisticsFreightForwarder.Freight,
                premium = logisticsFreightForwarder.Premium,
                currencyIdOfInland = logisticsFreightForwarder.CurrencyIdOfInland,
                inland = logisticsFreightForwarder.Inland,
                telexRelease = logisticsFreightForwarder.TelexRelease,
                other = logisticsFreightForwarder.Other,
                currencyList = currencyList2,
                status = logisticsStatusId,
                freightForwarderList = freightForwarderList2
            });
        }
        /// <summary>
        /// 设置贷代报关数据
        /// </summary>
        /// <param name="logisticsFreightForwarderId"></param>
        /// <param name="logisticsGuid"></param>
        /// <param name="freightForwarderId"></param>
        /// <param name="freight"></param>
        /// <param name="premium"></param>
        /// <param name="currencyIdOfInland">货款I币种</param>
        /// <param name="inland"></param>
        /// <param name="telexRelease"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        [HttpGet("SetConfirmreceipt")]
        public async Task<IActionResult> SetConfirmreceipt(int logisticsFreightForwarderId, string logisticsGuid, int freightForwarderId = 0, decimal freight = 0, decimal premium = 0,
            int currencyIdOfInland = 0, decimal inland = 0, decimal telexRelease = 0, decimal other = 0)
        {
            // The mapping id selects the branch. An unknown id creates a mapping for the shipment
            // named by logisticsGuid, and a known id edits that mapping.
            var logisticsFreightForwarder = await _logisticsFreightForwarderMappingService.GetEntityByIdAsync(logisticsFreightForwarderId);
            if (logisticsFreightForwarder == null)
            {
                var logistics = await _logisticsService.GetLogisticsByGuidAsync(logisticsGuid.ToGuid());
                if (logistics == null)
                {
                    return Error(Framework.Controllers.ResponseCode.NotFound, "物流信息不存在");
                }

                // Each forwarder may appear only once per shipment. For example, if forwarder 4 is
                // already mapped, posting 4 again fails with NotFound and a duplicate message.
                var hasAdded = (await _logisticsFreightForwarderMappingService.GetListAsync(logistics.Id)).ToList().Find(lff => lff.FreightForwarderId == freightForwarderId);
                if (hasAdded != null)
                {
                    return Error(Framework.Controllers.ResponseCode.NotFound, "贷代信息已存在，不能重复添加");
                }
                // A new mapping copies the shipment's freight and inland currencies and snapshots
                // each currency's current rate alongside the posted charges.
                logisticsFreightForwarder = new LogisticsFreightForwarder
                {
                    LogisticsId = logistics.Id,
                    FreightForwarderId = freightForwarderId,
                    CurrencyId = logistics.CurrencyId,
                    Rate = (await _currencyService.GetCurrencyByIdAsync(logistics.CurrencyId)).Rate,
                    CurrencyIdOfInland = logistics.CurrencyIdOfInland,
                    RateOfInland = (await _currencyService.GetCurrencyByIdAsync(logistics.CurrencyIdOfInland)).Rate,
                    Freight = freight,
                    Premium = premium,
                    Inland = inland,
                    TelexRelease = telexRelease,
                    Other = other
                };
                // The new mapping is stored with the charges exactly as posted, including any that
                // were left at their default of 0.
                await _logisticsFreightForwarderMappingService.InsertAsync(logisticsFreightForwarder);
            }
            else
            {
                // Editing ignores freightForwarderId and logisticsGuid, and it keeps CurrencyId
                // and Rate unchanged.
                logisticsFreightForwarder.Freight = freight;
                logisticsFreightForwarder.Premium = premium;
                // The inland currency changes only when a positive id is posted. Either way,
                // RateOfInland is re-read from the current rate of the resulting currency, so an
                // edit with currencyIdOfInland = 0 still refreshes the stored rate.
                if (currencyIdOfInland > 0)
                {
                    logisticsFreightForwarder.CurrencyIdOfInland = currencyIdOfInland;
                }
                logisticsFreightForwarder.RateOfInland = (await _currencyService.GetCurrencyByIdAsync(logisticsFreightForwarder.CurrencyIdOfInland)).Rate;
                logisticsFreightForwarder.Inland = inland;
                logisticsFreightForwarder.TelexRelease = telexRelease;
                logisticsFreightForwarder.Other = other;
                await _logisticsFreightForwarderMappingService.UpdateAsync(logisticsFreightForwarder);
            }

            return Success();
        }

        /// <summary>
        /// Deletes one forwarder mapping by its own id, returning NotFound when it does not exist.
        /// No shipment lookup is involved.
        /// </summary>
        [HttpGet("DeleteLogisticsFreightForwarder")]
        public async Task<IActionResult> DeleteLogisticsFreightForwarder(int logisticsFreightForwarderId)
        {
            var logisticsFreightForwarder = await _logisticsFreightForwarderMappingService.GetEntityByIdAsync(logisticsFreightForwarderId);
            if (logisticsFreightForwarder == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }
            await _logisticsFreightForwarderMappingService.DeleteAsync(logisticsFreightForwarder);

            return Success();
        }
        /// <summary>
        /// 收货确认
        /// </summary>
        /// <param name="logisticsGuid"></param>
        /// <param name="shippingDate"></param>
        /// <returns></returns>
        [HttpGet("SetShippingDate")]
        public async Task<IActionResult> SetShippingDate(string logisticsGuid, DateTime shippingDate)
        {
            // An unknown shipment returns NotFound before the date is validated.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(logisticsGuid.ToGuid());
            if (logistics == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }
            // Dates for which LaterThanToday is true are rejected, the same rule SetLoadingDate
            // applies.
            if (shippingDate.LaterThanToday())
            {
                return Error(Framework.Controllers.ResponseCode.InternalServerError, "实际开船日期不能晚于今天");
            }
            logistics.ShippingDate = shippingDate;
            // Recording the date marks the shipment Completed, the last status in the list tabs.
            logistics.LogisticsStatus = LogisticsStatus.Completed;
            logistics.ModifiedUtc = DateTime.UtcNow;
            await _logisticsService.UpdateAsync(logistics);

            // After the shipment is saved, each of its containers has its order status updated
            // through the factory.
            var containerList = await _logisticsContainerService.GetListAsync(logistics.Id);
            foreach (var container in containerList)
            {
                await _logisticsContainerFactory.SetCompletedLogisticsOrderStatusAsync(container.Id); //更新LogisticsContainer装柜Order状态码
            }

            _contractLogService.Information(logistics.ContractId, CurrentUserinfo.Id, $"收货确认");

            return Success();
        }
        #endregion

        #region 物流管理-车柜

        /// <summary>
        /// 整柜装柜页按订单查询刚才导入的商品
        /// </summary>
        /// <param name="logisticsGuid">物流uuid</param>
        /// <param name="logisticsContainerId">装柜Id,0不存在</param>
        /// <returns></returns>
        [HttpGet("GetLoadingContainerProduct")]
        public async Task<IActionResult> GetLoadingContainerProduct(string logisticsGuid, int logisticsContainerId)
        {
            // An unknown shipment returns NotFound.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(logisticsGuid.ToGuid());
            if (logistics == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }
            // The model is seeded with the shipment GUID in "N" format (32 hex digits without
            // hyphens) and the container id, which is 0 for a new container. The factory then
            // fills in the products.
            var logisticsContainerProductModel = new LogisticsContainerProductModel()
            {
                Gid = logistics.Gid.ToString("N"),
                LogisticsContainerId = logisticsContainerId
            };

            logisticsContainerProductModel = await _logisticsContainerFactory.PrepareLoadingContainerProductModelAsync(logisticsContainerProductModel, logistics);

            return Json(logisticsContainerProductModel);
        }
        /// <summary>
        /// 整柜装柜页按订单查询刚才导入的商品并点击确定按钮提交保存
        /// </summary>
        /// <param name="model">整柜装柜数据实体</param>
        /// <returns></returns>
        [HttpPost("PostLoadingContainerProduct")]
        public async Task<IActionResult> PostLoadingContainerProduct(LogisticsContainerProductModel model)
        {
            // The shipment is found through the posted Gid. An unknown value returns NotFound
            // before any quantity check.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(model.Gid.ToGuid());
            if (logistics == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }

            // The posted rows must ship something in total. A form whose rows are all 0 is
            // rejected before any write.
            if (model.LogisticsContainerProductList.Sum(lcp => lcp.ShippedQuantity) == 0)
            {
                return Error(Framework.Controllers.ResponseCode.InternalServerError, "请填写实发货数量");
            }
            else
            {
                // Each row is checked in order and the first failure stops the save. Negative
                // quantities are rejected, while 0 is allowed for individual rows.
                foreach (var lcp in model.LogisticsContainerProductList)
                {
                    if (lcp.ShippedQuantity < 0)
                    {
                        return Error(Framework.Controllers.ResponseCode.InternalServerError, "实发货数量必须大于零");
                    }
                    //任一商品Container装柜数量>未装柜数量
                    if (lcp.ShippedQuantity > lcp.SalesQuantity - lcp.ShippedAmountQuantity)
                    {
                        // The upper bound is the posted SalesQuantity minus ShippedAmountQuantity.
                        // For example, with 100 sold and 60 already loaded, a request for 50 fails
                        // because only 40 remain.
                        return Error(Framework.Controllers.ResponseCode.InternalServerError, "实发货数量不能大于未装柜数量");
                    }
                }
            }

            Core.Domain.Shipments.LogisticsContainer logisticsContainer;

            // Container id 0 creates a container with the posted container and seal numbers. Any
            // other id loads that container and overwrites both numbers.
            if (model.LogisticsContainerId == 0)
            {
                logisticsContainer = await _logisticsContainerService.CreateLogisticsContainerAsync(logistics.Id, logistics.ContractId, model.ContainerNo, model.SealNo);
            }
            else
            {
                logisticsContainer = await _logisticsContainerService.GetEntityByIdAsync(model.LogisticsContainerId);
                logisticsContainer.ContainerNo = model.ContainerNo;
                logisticsContainer.SealNo = model.SealNo;
                await _logisticsContainerService.UpdateAsync(logisticsContainer);
            }

            // Every posted row is upserted against the chosen container, zero-quantity rows
            // included, passing ShippedQuantity and 0 as the last two arguments.
            foreach (var lcp in model.LogisticsContainerProductList)
            {
                await _logisticsContainerProductService.InsertOrUpdateAsync(logistics.Id, logisticsContainer.Id, lcp.OrderProductId,
                                                            lcp.ShippedQuantity, 0);
            }

            return Success();
        }
        /// <summary>
        /// 删除装柜信息
        /// </summary>
        /// <param name="logisticsGuid">物流uuid</param>
        /// <param name="logisticsContainerId">装柜Id</param>
        /// <returns></returns>
        [HttpGet("DeleteLoadingContainerProduct")]
        public async Task<IActionResult> DeleteLoadingContainerProduct(string logisticsGuid, int logisticsContainerId)
        {
            // Both the shipment and the container must exist. Either one missing returns NotFound.
            var logistics = await _logisticsService.GetLogisticsByGuidAsync(logisticsGuid.ToGuid());
            if (logistics == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }
            var logisticsContainer = await _logisticsContainerService.GetEntityByIdAsync(logisticsContainerId);
            if (logisticsContainer == null)
            {
                return Error(Framework.Controllers.ResponseCode.NotFound, "");
            }

            // The container row is deleted through the container service. Nothing else is removed
            // in this action.
            await _logisticsContainerService.DeleteAsync(logisticsContainer);

            return Success();
        }
        #endregion
    }
}
