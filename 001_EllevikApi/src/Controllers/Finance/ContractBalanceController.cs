/*
 * Provides the finance contract-settlement endpoints under api/finance/contractbalance: a header
 * model for the list page, a paged contract list, a contract detail view and a settle action. The
 * read endpoints gather data through the services and pass it to the finance contract factory,
 * which fills the response model returned as JSON. The list covers only contracts of the current
 * user's subordinates, optionally narrowed to one salesperson, and only contracts in
 * executing-order or completed status. Settling a contract first checks its orders, then
 * recalculates order money, marks the contract completed and writes a log entry.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.Finance;
using Ellevik.Core.Domain.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Account;
using Ellevik.Services.Orders;
using Ellevik.Services.Common;
using Ellevik.Services.Localization;
using Ellevik.Api.Factories.Finance;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Security;
using Ellevik.Services.Security;

namespace Ellevik.Api.Controllers.Finance
{
    //合同结算
    [Route("api/finance/contractbalance")]
    public class ContractBalanceController : BaseAuthorizeController
    {
        private readonly IContractService _contractService;
        private readonly IContractLogService _contractLogService;
        private readonly ICustomerService _customerService;
        private readonly IDeptService _deptService;
        private readonly IOrderService _orderService;
        private readonly ICurrencyService _currencyService;
        private readonly ILocalizationService _localizationService;
        private readonly IPermissionService _permissionService;
        private readonly IFinanceContractFactory _financeContractFactory;

        public ContractBalanceController(IContractService contractService,
            IContractLogService contractLogService,
            ICustomerService customerService,
            IDeptService deptService,
            IOrderService orderService,
            ICurrencyService currencyService,
            ILocalizationService localizationService,
            IPermissionService permissionService,
            IFinanceContractFactory financeContractFactory)
        {
            _contractService = contractService;
            _contractLogService = contractLogService;
            _customerService = customerService;
            _deptService = deptService;
            _orderService = orderService;
            _currencyService = currencyService;
            _localizationService = localizationService;
            _permissionService = permissionService;
            _financeContractFactory = financeContractFactory;
        }


        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre(string type = "0")
        {
            // Both "all" and the default "0" give status 0; any other value must parse as an
            // integer, or int.Parse throws and the request fails, for example with "abc".
            int contractStatusId = type.Equals("all") ? 0 : int.Parse(type);

            ContractBalanceListPreModel model = new ContractBalanceListPreModel
            {
                PanelHeadTitle = await _localizationService.GetLocalizedEnumAsync((ContractStatus)contractStatusId)
            };

            model.ContractStatusId = contractStatusId;

            // The factory receives the model with its title and status id already set and returns
            // the finished model that is sent back.
            model = await _financeContractFactory.PrepareContractBalanceListPreModelAsync(model);

            return Json(model);
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(int status = 0, int salesId = 0, string customerGid = "", string searchText = "", int page = 1, int pageSize = 0)
        {
            // Page and PageSize are stored as given; the service call below reads model.PageIndex
            // and model.PageSize rather than the raw arguments.
            var model = new ContractBalancePagedListModel
            {
                Page = page,
                PageSize = pageSize
            };
            // By default the visible salespeople are all subordinates of the current user.
            var userinfoIds = (await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo)).ToArray();
            // A salesId narrows the list to that one person only when it is the current user or
            // one of the subordinates; any other positive id, or 0, is ignored and the full
            // subordinate set stays.
            if (salesId > 0 && (salesId == CurrentUserinfo.Id || userinfoIds.Contains(salesId)))
            {
                userinfoIds = new int[] { salesId };
            }

            int[] contractStatusIds;
            // Status 1 shows executing-order contracts and 2 shows completed ones; any other
            // value, including the default 0, shows both.
            switch (status)
            {
                case 1:
                    contractStatusIds = new int[] { (int)ContractStatus.ExecutingOrder };
                    break;
                case 2:
                    contractStatusIds = new int[] { (int)ContractStatus.Completed };
                    break;
                default:
                    contractStatusIds = new int[] { (int)ContractStatus.ExecutingOrder, (int)ContractStatus.Completed };
                    break;
            }

            // When no customer matches the gid, the lookup yields null and customerId 0 is passed
            // to the list query.
            var customerId = (await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid()))?.Id;

            // Results are sorted with the newest order date first.
            var pagedEntityList = await _contractService.GetPagedListAsync(userinfoIds, contractStatusIds,
                searchText,null, null,null,null,
                model.PageIndex, model.PageSize, sortType: SortType.OrderDateDesc, customerId: customerId ?? 0);
            model = await _financeContractFactory.PrepareContractBalancePagedListModelAsync(model, pagedEntityList);

            return Json(model);
        }


        [HttpGet("detail/{gid}")]
        public async Task<IActionResult> GetDetail(string gid)
        {
            var entity = await _contractService.GetContractByGuidAsync(gid.ToGuid());
            // A gid that matches no contract returns NotFound with the contract name resource key
            // instead of a model.
            if (entity == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "contracts.Contract.Name");
            }

            var model = await _financeContractFactory.PrepareContractBalanceDetailModelAsync(new ContractBalanceDetailModel(), entity);

            return Json(model);
        }


        [HttpGet("complete/{gid}")]
        public async Task<IActionResult> Complete(string gid)
        {
            // Both permission checks run before the contract is loaded, so they are evaluated even
            // when the gid matches nothing.
            var managerSettlementAccess = await _permissionService.AuthorizeAsync("finance_contractbalance_manager_settlement");
            var leaderSettlementAccess = await _permissionService.AuthorizeAsync("finance_contractbalance_leader_settlement");
            var contract = await _contractService.GetContractByGuidAsync(gid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "contracts.Contract.Name");
            }
            var currency = await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId);

            var orderList = await _orderService.GetListByContractIdAsync(contract.Id);
            // Settlement is refused while any order of the contract has an OrderStatusId below 80;
            // a contract with no orders passes this check.
            if (orderList.ToList().FindAll(o => o.OrderStatusId < 80).Count > 0)
            {
                return Error(ResponseCode.Forbidden, "当前合同不能结清，合同商品全部发货、提单录入后才能结清。");
            }

            // Order money is recalculated before the contract is marked completed.
            await _contractService.CalculateOrderMoneyAsync(contract.Id);
            int balance = 0;
            var balanceMoneyUsd = balance * currency!.Rate;
            if (balanceMoneyUsd > 100 && !leaderSettlementAccess && !managerSettlementAccess)
            {
                return Error(ResponseCode.Forbidden, "合同应收金额超过100美元，不能结清");
            }

            if (balanceMoneyUsd > 2000 && !managerSettlementAccess)
            {
                return Error(ResponseCode.Forbidden, "合同应收金额超过2000美元，不能结清");
            }

            // Completion and the log entry happen only after every check above has passed; the log
            // records the contract id, the current user's id and a fixed message.
            await _contractService.CompletedContractAsync(contract.Id);

            _contractLogService.Information(contract.Id, CurrentUserinfo.Id, "结清合同");

            return Success();
        }
    }
}
