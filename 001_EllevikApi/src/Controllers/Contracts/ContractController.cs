/*
 * Serves an HTTP API for sales contracts: create, read, update and delete by Gid, paged lists
 * limited to the caller and their subordinates, and the status steps a contract moves through. The
 * status ids follow the list filter's own labels: 10 agreement, 20 under confirmation, 30 awaiting
 * execution, 40 executing, 60 completed. Audit sets a contract to 20 and starts an approval
 * workflow, or sets it straight to 30. Confirmation moves 30 to 40 and creates production,
 * purchasing and order cost data, while Back returns 30 to 10. Handlers that take a gid look the
 * contract up and answer NotFound when it is missing, except Get for the word create.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Factories;
using Ellevik.Api.Factories.Contracts;
using Ellevik.Api.Factories.PM;
using Ellevik.Api.Framework.Extensions;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.Contracts;
using Ellevik.Services;
using Ellevik.Services.Security;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Services.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Security;
using Ellevik.Core.Domain.Finance;
using Ellevik.Api.Factories.Purchases;
using Ellevik.Core.Domain.Suppliers;

namespace Ellevik.Api.Controllers.Contracts
{
    /// <summary>
    /// 合同管理
    /// </summary>
    [Route("api/contracts/contract")]
    public class ContractController : BaseAuthorizeController
    {
        #region Fields
        /// <summary>
        /// Services and model factories arrive through the constructor. The controller keeps no
        /// other state, so each request works only through these and the caller's identity from the
        /// base controller.
        /// </summary>
        private readonly Ellevik.Services.Contracts.IContractService _contractService;
        private readonly Ellevik.Services.Contracts.IContractLogService _contractLogService;
        private readonly Ellevik.Services.Customers.ICustomerService _customerService;
        private readonly Ellevik.Services.Customers.ICustomerProductService _customerProductService;
        private readonly Ellevik.Services.Account.IDeptService _deptService;
        private readonly Ellevik.Services.Orders.IOrderService _orderService;
        private readonly Ellevik.Services.Orders.IOrderProductService _orderProductService;
        private readonly Ellevik.Services.Suppliers.ISupplierProductPriceService _supplierProductPriceService;
        private readonly Ellevik.Services.Products.IProductService _productService;
        private readonly Ellevik.Services.Finance.IPaymentService _paymentService;
        private readonly Ellevik.Services.Common.ICurrencyService _currencyService;
        private readonly Ellevik.Services.Localization.ILocalizationService _localizationService;
        private readonly Ellevik.Services.Common.IGenericAttributeRecordService _genericAttributeRecordService;
        private readonly Ellevik.Api.Factories.Contracts.IContractModelFactory _contractModelFactory;
        private readonly Ellevik.Api.Factories.IWorkflowApprovalFactory _workflowApprovalFactory;
        private readonly Ellevik.Api.Factories.PM.IProductionModelFactory _productionModelFactory;
        private readonly Ellevik.Api.Factories.Purchases.IPurchaseFactory _purchaseFactory;
        private readonly Ellevik.Api.Factories.IOrderModelFactory _orderModelFactory;
        private readonly IPermissionService _permissionService;
        #endregion

        #region Ctor

        public ContractController(
            Ellevik.Services.Contracts.IContractService contractService,
            Ellevik.Services.Contracts.IContractLogService contractLogService,
            Ellevik.Services.Customers.ICustomerService customerService,
            Ellevik.Services.Customers.ICustomerProductService customerProductService,
            Ellevik.Services.Account.IDeptService deptService,
            Ellevik.Services.Orders.IOrderService orderService,
            Ellevik.Services.Orders.IOrderProductService orderProductService,
            Ellevik.Services.Suppliers.ISupplierProductPriceService supplierProductPriceService,
            Ellevik.Services.Products.IProductService productService,
            Ellevik.Services.Finance.IPaymentService paymentService,
            Ellevik.Services.Common.ICurrencyService currencyService,
            Ellevik.Services.Localization.ILocalizationService localizationService,
            Ellevik.Services.Common.IGenericAttributeRecordService genericAttributeRecordService,
            IPermissionService permissionService,
            Ellevik.Api.Factories.Contracts.IContractModelFactory contractModelFactory,
            Ellevik.Api.Factories.IWorkflowApprovalFactory workflowApprovalFactory,
            Ellevik.Api.Factories.PM.IProductionModelFactory productionModelFactory,
            Ellevik.Api.Factories.Purchases.IPurchaseFactory purchaseFactory,
            Ellevik.Api.Factories.IOrderModelFactory orderModelFactory

            )
        {
            this._contractService = contractService;
            this._contractLogService = contractLogService;
            this._customerService = customerService;
            this._customerProductService = customerProductService;
            this._deptService = deptService;
            this._orderService = orderService;
            this._orderProductService = orderProductService;
            this._supplierProductPriceService = supplierProductPriceService;
            this._productService = productService;
            this._paymentService = paymentService;
            this._currencyService = currencyService;
            this._localizationService = localizationService;
            this._genericAttributeRecordService = genericAttributeRecordService;
            this._contractModelFactory = contractModelFactory;
            this._workflowApprovalFactory = workflowApprovalFactory;
            this._productionModelFactory = productionModelFactory;
            this._purchaseFactory = purchaseFactory;
            this._orderModelFactory = orderModelFactory;
            this._permissionService = permissionService;
        }
        #endregion



        /// <summary>
        /// 获取合同信息
        /// </summary>
        /// <returns></returns>
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid)
        {
            var entity = await _contractService.GetContractByGuidAsync(gid.ToGuid());
            // A missing contract is accepted only when the gid is the word create, in any letter
            // case. The factory then receives a fresh model and a null entity, and builds the
            // response without an existing contract.
            if (entity == null && !gid.ToLower().Equals("create"))
            {
                return Error(ResponseCode.NotFound, "该合同信息不存在或已删除");
            }
            var model = new ContractModel();
            model = await _contractModelFactory.PrepareContractModelAsync(model, entity);
            return Json(model);
        }

        /// <summary>
        /// 新增合同信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] ContractModel model)
        {
            // The contract number is the only field checked here before the factory saves the
            // model in Create mode. The response carries the Gid that the factory set on the
            // returned model.
            if (string.IsNullOrWhiteSpace(model.ContractNo))
            {
                return Error(ResponseCode.NotFound, "合同编号不能为空");
            }
            model = await _contractModelFactory.PostContractModelAsync(model, Framework.SubmitMethod.Create);
            return Success(new { gid = model.Gid });
        }
        /// <summary>
        /// 更新合同信息
        /// </summary>
        /// <returns></returns>
        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromBody] ContractModel model)
        {
            // The number is checked before the lookup, so an empty number is rejected even when
            // the contract is missing. The route gid is used only for this existence check, and
            // the factory receives the body model in Edit mode.
            if (string.IsNullOrWhiteSpace(model.ContractNo))
            {
                return Error(ResponseCode.NotFound, "合同编号不能为空");
            }
            var entity = await _contractService.GetContractByGuidAsync(gid.ToGuid());
            if (entity == null)
            {
                return Error(ResponseCode.NotFound, "该合同信息不存在或已删除");
            }
            model = await _contractModelFactory.PostContractModelAsync(model, Framework.SubmitMethod.Edit);
            return Success(new { gid = model.Gid });
        }

        /// <summary>
        /// 删除合同信息
        /// </summary>
        /// <returns></returns>
        [HttpDelete("{gid}")]
        public async Task<IActionResult> Delete(string gid)
        {
            var entity = await _contractService.GetContractByGuidAsync(gid.ToGuid());
            if (entity == null)
            {
                return Error(ResponseCode.NotFound, "该合同信息不存在或已删除");
            }
            // The log entry is written after deletion, using the Id still held by the loaded
            // entity in memory.
            await _contractService.DeleteAsync(entity);
            _contractLogService.Information(entity.Id, CurrentUserinfo.Id, "删除合同信息");
            return Success();
        }

        /// <summary>
        /// 合同信息分页列表-筛选项
        /// </summary>
        /// <returns></returns>
        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre(string type = "0")
        {
            // The word all maps to status 0 for the localized panel title. Any other value must
            // parse as an integer, or int.Parse throws a FormatException.
            int contractStatusId = type.Equals("all") ? 0 : int.Parse(type);
            var modelpre = new ContractListPreModel()
            {
                PanelHeadTitle = await _localizationService.GetLocalizedEnumAsync((ContractStatus)contractStatusId),
                ContractStatusId = contractStatusId,
            };
            modelpre = await _contractModelFactory.PrepareContractListPreModelAsync(modelpre);
            return Json(modelpre);
        }

        /// <summary>
        /// 合同信息分页列表
        /// </summary>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string type = "", int salesId = 0, string customerGid = "", string searchText = "", int page = 1, int pageSize = 0)
        {
            var model = new ContractPagedListModel() { Page = page, PageSize = pageSize };
            // Starts from the ids returned for the caller and subordinates, which are the default
            // sales filter.
            int[] salesIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo, true);
            // A requested salesId narrows the list only if it is the caller or one of those ids,
            // and is otherwise ignored. For example, with ids {5, 7}, salesId 7 gives {7}, while
            // salesId 9 keeps {5, 7}.
            if (salesId > 0 && (salesId == CurrentUserinfo.Id || salesIds.Contains(salesId)))
            {
                salesIds = new int[] { salesId };
            }
            // An empty or unmatched type leaves the status array null and keeps the
            // newest-created-first sort.
            int[] contractStatusIds = null;
            SortType sortType = SortType.CreatedOnDesc;
            switch (type)
            {
                // This replaces any salesId narrowing done above, whatever the caller passed.
                case "1":
                    //  此处是个人中心，合同管理，只允许查看当前登录用户相关合同
                    salesIds = new int[] { CurrentUserinfo.Id };
                    break;
                case "10":  //  合同协议
                    contractStatusIds = new int[] { 10 };
                    break;
                case "20":  //  合同确认中
                    contractStatusIds = new int[] { 20 };
                    break;
                // Both awaiting-execution and executing lists sort by execution start date
                // ascending instead of creation date.
                case "30":  //  待执行
                    contractStatusIds = new int[] { 30 };
                    sortType = SortType.ExecutionStartDateAsc;
                    break;
                case "40":  //  执行中
                    contractStatusIds = new int[] { 40 };
                    sortType = SortType.ExecutionStartDateAsc;
                    break;
                case "60":  //  合同完结
                    contractStatusIds = new int[] { 60 };
                    break;
                default:
                    break;
            }
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            // When no customer is found for the gid, 0 is passed as the customer id.
            var entityList = await _contractService.GetPagedListAsync(salesIds, contractStatusIds, searchText, null, null, null, null, model.PageIndex, model.PageSize, false, null, sortType, customer?.Id ?? 0);
            model = await _contractModelFactory.PrepareContractPagedListModelAsync(model, entityList);
            return Json(model);
        }


        /// <summary>
        /// 合同信息个人供应商分页列表
        /// </summary>
        /// <returns></returns>
        [HttpGet("customerlist")]
        public async Task<IActionResult> GetCustomerList(string customerGid = "", string searchText = "", int page = 1, int pageSize = 0)
        {
            var model = new ContractPagedListModel() { Page = page, PageSize = pageSize };
            // The caller's staff and the caller, who has no department when he is the admin.
            int[] salesIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo, true);
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            // The caller's own id is appended to the subordinate ids with a collection expression,
            // so it is included even if the department lookup left it out. Any duplicate id is
            // passed as it is.
            var entityList = await _contractService.GetPagedListAsync(customer.Id, searchText, null, null, model.PageIndex, model.PageSize, false, [.. salesIds, CurrentUserinfo.Id]);
            model = await _contractModelFactory.PrepareContractPagedListModelAsync(model, entityList);
            return Json(model);
        }

        /// <summary>
        /// 合同详情
        /// </summary>
        /// <returns></returns>
        [HttpGet("detail/{gid}")]
        public async Task<IActionResult> GetDetail(string gid)
        {
            var entity = await _contractService.GetContractByGuidAsync(gid.ToGuid());
            if (entity == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "contracts.Contract.Name");
            }

            var model = new ContractDetailModel();
            model = await _contractModelFactory.PrepareContractDetailModelAsync(model, entity);
            return Json(model);
        }


        /// <summary>
        /// 合同审核
        /// </summary>
        /// <returns></returns>
        [HttpGet("audit/{gid}")]
        public async Task<IActionResult> Audit(string gid)
        {
            var contract = await _contractService.GetContractByGuidAsync(gid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "contracts.Contract.Name");
            }

            // Audit runs its checks before changing anything: the contract must have at least one
            // order, and every order must have at least one product line.
            var orderList = await _orderService.GetListByContractIdAsync(contract.Id);
            if (orderList.Count == 0)
            {
                return await ErrorAsync(ResponseCode.NotFound, "请添加合同订单信息");
            }
            foreach (var order in orderList)
            {
                var orderProductList = await _orderProductService.GetListByOrderIdAsync(order.Id);
                if (orderProductList.Count == 0)
                {
                    return await ErrorAsync(ResponseCode.NotFound, "合同存在空订单，请删除或添加订单明细");
                }
            }
            bool mustAudit = false;
            var paymentList = (await _paymentService.GetListAsync(contract.Id, false)).ToList();
            // The receivable amounts (FreightPremium) of the payment rows must add up exactly to
            // TotalMoney. For example, 600 + 400 passes a total of 1000, while 600 + 399.99 fails.
            if (paymentList.Sum(m => m.FreightPremium) != contract.TotalMoney)
            {
                return await ErrorAsync(ResponseCode.NotFound, "付款方式中的应收金额合计必须等于合同金额");
            }
            // Any payment row whose method id is outside 1 and 2 forces the approval path.
            int[] paymentMethodIds = new int[] { 1, 2 };
            if (paymentList.FindAll(p => !paymentMethodIds.Contains(p.PaymentMethodId)).Count > 0)
            {
                mustAudit = true;
            }

            // The customer's product records are loaded once and then searched in memory for each
            // order line.
            var customerProducts = (await _customerProductService.GetListByCustomerIdAsync(contract.CustomerId)).ToList();
            foreach (var order in orderList)
            {
                // Every order is set to Submitted and saved before the approval decision, so both
                // branches start from submitted orders. The direct path below then moves them on
                // to Executing.
                order.OrderStatus = OrderStatus.Submitted;
                await _orderService.UpdateAsync(order);
                var orderProducts = await _orderProductService.GetListByOrderIdAsync(order.Id);
                foreach (var orderProduct in orderProducts)
                {
                    // A product the customer has no record for forces approval. A record in NotAdd
                    // is moved to OnAudit and saved, and because that is still not Approved it
                    // also forces approval. Only lines whose customer product is already Approved
                    // leave the decision unchanged.
                    var customerProduct = customerProducts.Find(cp => cp.ProductId == orderProduct.ProductId);
                    if (customerProduct == null)
                    {
                        mustAudit = true;
                    }
                    else
                    {
                        if (customerProduct != null
                           && customerProduct.CustomerProductStatus == CustomerProductStatus.NotAdd)
                        {
                            customerProduct.CustomerProductStatus = CustomerProductStatus.OnAudit;
                            await _customerProductService.UpdateAsync(customerProduct);
                        }
                        if (customerProduct.CustomerProductStatus != CustomerProductStatus.Approved)
                        {
                            mustAudit = true;
                        }
                    }
                }
            }
            //  获取订单关联的仓库
            var storeId = await _contractService.GetContractStoreIdAsync(contract.Id);
            // The store id is set only on the in-memory contract, which is saved by the
            // UpdateAsync in either branch below.
            contract.StoreId = storeId;
            //  计算合同折扣金额
            await _contractService.CalculateDiscountPriceAsync(contract.Id);
            if (mustAudit)
            {
                // Approval path: status 20, then a workflow request under config 1, with a title
                // and text built from the contract number and batch. The link points to the detail
                // page and uses the Gid in N format, which is 32 hex digits without hyphens.
                contract.ContractStatusId = 20;
                await _contractService.UpdateAsync(contract);
                int userId = CurrentUserinfo.Id;
                int workflowConfigId = 1;
                string title = "合同：" + contract.ContractNo + "(" + contract.ContractBatch + ")，审批";
                string text = $"合同编号：{contract.ContractNo}、订单号：{contract.ContractBatch}，合同信息审批。";
                string url = "/pages/contract/detail/" + contract.Gid.ToString("N");
                await _workflowApprovalFactory.ApprovalWorkflowAsync(userId, workflowConfigId, title, text, contract.Id, url);
                _contractLogService.Information(contract.Id, CurrentUserinfo.Id, "合同提交审批，审批订单：" + contract.ContractBatch);
            }
            else
            {
                //  修改合同状态
                contract.ContractStatusId = 30;
                // Direct path: status 30, and every order moves to Executing. This leaves the
                // contract ready for Confirmation, which accepts only status 30.
                await _contractService.UpdateAsync(contract);
                //  修改订单状态
                foreach (var order in orderList)
                {
                    order.OrderStatus = OrderStatus.Executing;
                    await _orderService.UpdateAsync(order);
                }
                _contractLogService.Information(contract.Id, CurrentUserinfo.Id, "合同提交待确定");
            }
            return Success();
        }



        /// <summary>
        /// 合同确认
        /// </summary>
        /// <returns></returns>
        [HttpGet("confirmation/{gid}")]
        public async Task<IActionResult> Confirmation(string gid)
        {
            // The leader permission is used only to bypass the minimum deposit check below.
            bool isLeader = await _permissionService.AuthorizeAsync("contract_confirmation_leader", PermissionType.Edit);
            var contract = await _contractService.GetContractByGuidAsync(gid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "contracts.Contract.Name");
            }
            if (contract.ContractStatusId != 30)
            {
                return await ErrorAsync(ResponseCode.InternalServerError, "合同状态不符");
            }
            var paymentList = (await _paymentService.GetListAsync(contract.Id, false)).ToList();
            var customer = await _customerService.GetEntityByIdAsync(contract.CustomerId);
            int[] paymentMethodIds = new int[] { 1, 2 };
            // The deposit check applies only when every payment row uses method 1 or 2; any other
            // method skips it.
            if (paymentList.FindAll(p => !paymentMethodIds.Contains(p.PaymentMethodId)).Count == 0)
            {
                // The ratio defaults to 30 percent and can be overridden by the customer's payment
                // ratio attribute, with any percent sign removed. A value that fails to parse
                // leaves TryParse's out value at 0, which, like an explicit 0, falls back to 30.
                decimal paymentRatio = 30;
                var value = await _genericAttributeRecordService.GetAttributeAsync<string>(customer, "customer_attribute_payment_ratio");
                if (!string.IsNullOrEmpty(value))
                {
                    decimal.TryParse(value.Replace("%", ""), out paymentRatio);
                }
                if (paymentRatio == 0)
                {
                    paymentRatio = 30;
                }
                // The minimum is the ratio's share of TotalMoney, less 100 divided by the
                // contract's stored Rate, rounded to 2 places. For example, TotalMoney 10000,
                // ratio 30 and Rate 4 give 3000 - 25 = 2975.00. This uses the Rate from before the
                // refresh below.
                decimal minReceivedAmount = Math.Round(contract.TotalMoney * paymentRatio / 100 - 100 / contract.Rate, 2);
                if (contract.ReceivedAmount < minReceivedAmount && !isLeader)
                {
                    return await ErrorAsync(ResponseCode.InternalServerError, string.Format("确认订单失败：当前客户预付订金比例不能低于{0}%", paymentRatio));
                }
            }

            //  更新合同汇率
            var currency = await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId);
            // The contract's Rate is replaced with the currency's current rate and saved before
            // production and purchasing are created.
            contract.Rate = currency.Rate;
            await _contractService.UpdateAsync(contract);

            var orderList = (await _orderService.GetListByContractIdAsync(contract.Id)).ToList();
            // Production and purchase records are created from the same order list, and then each
            // order's cost is refreshed through the order factory.
            await _productionModelFactory.CreateProductionAsync(orderList);
            await _purchaseFactory.CreatePurchaseAsync(orderList);
            foreach (var order in orderList)
            {
                await _orderModelFactory.RefreshOrderCostAsync(order.Id);
            }

            //  修改合同状态
            if (contract.ContractStatusId == 30)
            {
                // The contract is reloaded by id before it moves to 40 and gets a UTC execution
                // start time, so the update is built from the stored row rather than the copy
                // loaded at entry.
                contract = await _contractService.GetEntityByIdAsync(contract.Id);
                contract.ContractStatusId = 40;
                contract.ExecutionStartDateUtc = DateTime.UtcNow;
                await _contractService.UpdateAsync(contract);
            }

            // Orders are read again so that the cost totals refreshed above are used.
            orderList = (await _orderService.GetListByContractIdAsync(contract.Id)).ToList();
            // Orders in product category 5 are left out of the cost total and keep their Per
            // value. Every other order's Per is its share of that total, rounded to 4 places, or 0
            // when the total is 0; for example, costs 300 and 700 give 0.3 and 0.7.
            decimal totalCostMoney = orderList.FindAll(o => o.ProductCategoryId != 5).Sum(o => o.OrderTotalCostMoney);
            foreach (var order in orderList)
            {
                // Marking order products as audited runs for every order, including category 5.
                await _orderModelFactory.SetOrderProductAuditedAsync(order.Id);
                if (order.ProductCategoryId != 5)
                {
                    order.Per = totalCostMoney == 0 ? 0 : Math.Round(order.OrderTotalCostMoney / totalCostMoney, 4);
                    await _orderService.UpdateAsync(order);
                }
            }

            // The log records the latest offer prices for the product numbered P-Lead-1#, looked
            // up under ids 2 and 1, along with the CNY and MYR currency rates. A currency that is
            // not found prints its rate as empty text.
            var product = await _productService.GetProductByProductNoAsync("P-Lead-1#", 0);
            decimal cnyLeadPrice = (await _supplierProductPriceService.GetLatestOfferByProductIdAsync(2, product.Id, 0m)).Price;
            decimal usdLeadPrice = (await _supplierProductPriceService.GetLatestOfferByProductIdAsync(1, product.Id, 0m)).Price;
            var cnyCurrency = await _currencyService.GetCurrencyByCodeAsync("CNY");
            var myrCurrency = await _currencyService.GetCurrencyByCodeAsync("MYR");
            string message = "合同确认提交，当前人民币铅价：¥" + cnyLeadPrice
                + "，美元铅价：$" + usdLeadPrice.ToString()
                + "，人民币兑美元汇率：" + cnyCurrency?.Rate.ToString()
                + "，林吉特兑美元汇率：" + myrCurrency?.Rate.ToString();
            _contractLogService.Information(contract.Id, CurrentUserinfo.Id, message);
            return Success();
        }


        /// <summary>
        /// 合同退回
        /// </summary>
        /// <returns></returns>
        [HttpGet("back/{gid}")]
        public async Task<IActionResult> Back(string gid)
        {
            var contract = await _contractService.GetContractByGuidAsync(gid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "contracts.Contract.Name");
            }
            // Only contracts awaiting execution can be sent back. The contract returns to 10, and
            // every order's status id is set to 10 and saved in one list update.
            if (contract.ContractStatusId != 30)
            {
                return await ErrorAsync(ResponseCode.InternalServerError, "合同状态不符");
            }
            //  修改合同状态
            contract.ContractStatusId = 10;
            await _contractService.UpdateAsync(contract);

            var orderList = (await _orderService.GetListByContractIdAsync(contract.Id)).ToList();
            orderList.ForEach(m => m.OrderStatusId = 10);
            await _orderService.UpdateAsync(orderList);

            _contractLogService.Information(contract.Id, CurrentUserinfo.Id, "合同待确认退回修改");
            return Success();
        }


        /// <summary>
        /// 批量创建合同
        /// </summary>
        /// <returns></returns>
        [HttpPost("batch")]
        public async Task<IActionResult> Batch([FromBody] ContractModel model)
        {
            await Task.Run(() =>
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
            });


            return Success();
        }

        /// <summary>
        /// 合同信息搜索
        /// </summary>
        /// <returns></returns>
        [HttpGet("filter")]
        public async Task<IActionResult> Filter(string searchText = "")
        {
            // Offers the caller's own status-10 contracts as select options from the first page of
            // up to 20. Each option shows the contract number as its text and uses the Gid in N
            // format as its value.
            int[] contractStatusIds = new int[] { 10 };
            int[] salesIds = new int[] { CurrentUserinfo.Id };
            var pagedList = await _contractService.GetPagedListAsync(salesIds, contractStatusIds, searchText, null, null, null, null, 0, 20, false);
            var list = pagedList.Select(contract => new SelectListItem
            {
                Text = contract.ContractNo,
                Value = contract.Gid.ToString("N"),
            });
            return Json(list);
        }
    }
}
