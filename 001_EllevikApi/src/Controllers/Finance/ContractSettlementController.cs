/*
 * Serves the contract settlement endpoints behind an authorized base controller. The pre-list
 * endpoint builds a header for one contract status. The list endpoint pages through contracts
 * owned by staff the current user may see. The detail endpoint returns one contract's balance
 * breakdown. The clearing endpoint marks chosen contracts as settled. Each endpoint gets its
 * domain data from the contract, customer and department services, then hands it to the finance
 * contract factory, which shapes the JSON result.
 */
using Ellevik.Api.Factories.Finance;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Finance;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Security;
using Ellevik.Services.Account;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Localization;
using Ellevik.Services.Security;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Finance
{
    /// <summary>
    /// 合同结算统计接口
    /// </summary>
    [Route("api/finance/contractsettlement")]
    public class ContractSettlementController : BaseAuthorizeController
    {
        private readonly IContractService _contractService;
        private readonly IContractLogService _contractLogService;
        private readonly ICustomerService _customerService;
        private readonly IDeptService _departmentService;
        private readonly ILocalizationService _localizationService;
        private readonly IPermissionService _permissionService;
        private readonly IFinanceContractFactory _financeContractFactory;


        public ContractSettlementController(IContractService contractService,
            IContractLogService contractLogService,
            ICustomerService customerService,
            IDeptService deptService,
            ILocalizationService localizationService,
            IPermissionService permissionService,
            IFinanceContractFactory financeContractFactory)
        {
            _contractService = contractService;
            _contractLogService = contractLogService;
            _customerService = customerService;
            _departmentService = deptService;
            _localizationService = localizationService;
            _permissionService = permissionService;
            _financeContractFactory = financeContractFactory;
        }

        /// <summary>
        /// 列表
        /// </summary>
        /// <returns></returns>
        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre(string type = "0")
        {
            // The literal "all" maps to 0, and any other value goes through int.Parse, so a
            // non-numeric type throws a FormatException; for example "60" gives typeId 60, which
            // is then cast to ContractStatus to look up its localized title.
            var typeId = type.Equals("all") ? 0 : int.Parse(type);

            var model = new ContractSettlementListPreModel();
            model.PanelHeadTitle = await _localizationService.GetLocalizedEnumAsync((ContractStatus)typeId);
            model.ContractStatusId = typeId;


            // The factory returns the filled model, so the reference is reassigned rather than
            // relying on in-place changes.
            model = await _financeContractFactory.PrepareContractSettlementListPreModelAsync(model);

            return Json(model);
        }

        /// <summary>
        /// 合同明细结算统计
        /// </summary>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(bool? status = null, int salesId = 0, string customerGid = "", string searchText = "", int page = 1, int pageSize = 0)
        {
            var model = new ContractSettlementPagedListModel()
            {
                Page = page,
                PageSize = pageSize
            };

            //可查看的员工ID列表
            var userinfoIds = await _departmentService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo, true);
            // A requested salesperson narrows the visible set to that one id, but only if they are
            // already in it; for example salesId 12 with visible ids {5, 12, 30} becomes [12],
            // while salesId 40 returns Forbidden.
            if (salesId > 0)
            {
                if (!userinfoIds.Contains(salesId))
                {
                    return await ErrorAsync(ResponseCode.Forbidden, "");
                }
                userinfoIds = [salesId];
            }

            //调取合同列表
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            // When the gid is empty or matches no customer, the lookup yields null and customerId
            // falls back to 0.
            var customerId = customer?.Id ?? 0;
           
            // The status list is fixed to the single value 60, so this view only ever pages
            // contracts in that status, filtered by the visible staff ids, search text, optional
            // clearing state and customer.
            var pagedList = await _contractService.GetPagedListAsync(userinfoIds, [60],searchText,null,null,null,null,model.PageIndex,model.PageSize,false,status, customerId: customerId);
          

            //包装成模型
            model = await _financeContractFactory.PrepareContractSettlementPagedListModelAsync(model, pagedList);

            return Json(model);
        }


        /// <summary>
        /// 合同余额明细
        /// </summary>
        /// <returns></returns>
        [HttpGet("detail/{gid}")]
        public async Task<IActionResult> GetDetail(string gid)
        {
            var contract = await _contractService.GetContractByGuidAsync(gid.ToGuid());
            // An unknown gid returns NotFound with a localization resource key rather than a
            // literal message.
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "contracts.Contract.Name");
            }

            var model = await _financeContractFactory.PrepareContractBalanceDetailModelAsync(new ContractBalanceDetailModel(), contract);

            return Json(model);
        }

        /// <summary>
        /// 设置结算
        /// </summary>
        /// <param name="contractGids">合同GID，可多选</param>
        /// <returns></returns>
        [HttpPost("clearing")]
        public async Task<IActionResult> ClearingContract([FromBody] string[] contractGids)
        {
            //权限验证
            if (!await _permissionService.AuthorizeAsync("finance_contractsettlement", PermissionType.Edit))
            {
                return await ErrorAsync(ResponseCode.Forbidden, "");
            }

            // The permission check runs first, so a caller without edit rights gets Forbidden even
            // when the body is empty or null.
            if (contractGids == null || contractGids.Length == 0)
            {
                return await ErrorAsync(ResponseCode.InternalServerError, "请选择需要结算的合同");
            }

            foreach (var contractGid in contractGids)
            {
                var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());

                // A contract that is already cleared is skipped, so posting the same gid again
                // does not update it or write a second log entry.
                if (contract.Clearing == false)
                {
                    contract.Clearing = true;
                    await _contractService.UpdateAsync(contract);

                    _contractLogService.Information(contract.Id, CurrentUserinfo.Id, "合同已结算");
                }
            }

            // Success is returned whether or not any contract actually changed state.
            return Success();
        }
    }
}
