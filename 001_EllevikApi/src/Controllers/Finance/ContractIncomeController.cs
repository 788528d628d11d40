/*
 * Serves the contract payment screens: one payment's summary, a pending list, a filtered paged
 * list, and claiming or returning a payment. The paged list filters records through the set of
 * salespeople the caller may see, a parsed date range and an optional customer, and leaves model
 * shaping to the factory. Claiming and returning both refuse while any contract allotment exists
 * on the payment. Both then update the record and recalculate the customer's monthly statistics
 * for the month in which the payment was created.
 */
using Autofac.Core;
using Ellevik.Api.Factories.Finance;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Finance;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finance;
using Ellevik.Services.Contracts;
using Ellevik.Services.Finance;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Services.Customers;

namespace Ellevik.Api.Controllers.Finance
{
    /// <summary>
    /// 合同到款接口
    /// </summary>
    [Route("api/finance/contractincome")]
    public class ContractIncomeController : BaseAuthorizeController
    {
        private readonly ICurrentAccountService _currentAccountService;
        private readonly ICustomerService _customerService;
        private readonly ICustomerMonthlyRecordService _customerMonthlyRecordService;
        /// <summary>
        /// Service for the rows that link a payment record to contracts; HasAllotmentAsync sums the
        /// Money on these rows to decide whether the payment has been split.
        /// </summary>
        private readonly IContractCurrentAccountService _contractCurrentAccountMappingService;
        private readonly IDeptService _deptService;
        private readonly ICurrencyService _currencyService;
        private readonly ICurrentAccountModelFactory _currentAccountModelFactory;

        public ContractIncomeController(ICurrentAccountService currentAccountService,
            ICustomerService customerService,
            ICustomerMonthlyRecordService customerMonthlyRecordService,
            IContractCurrentAccountService contractCurrentAccountMappingService,
            IDeptService deptService,
            ICurrencyService currencyService,
            ICurrentAccountModelFactory currentAccountModelFactory
            )
        {
            _currentAccountService = currentAccountService;
            _customerService = customerService;
            _customerMonthlyRecordService = customerMonthlyRecordService;
            _contractCurrentAccountMappingService = contractCurrentAccountMappingService;
            _deptService = deptService;
            _currencyService = currencyService;
            _currentAccountModelFactory = currentAccountModelFactory;
        }

        /// <summary>
        /// 获取回款数据
        /// </summary>        
        /// <returns></returns>
        [HttpGet("{currentAccountGid}")]
        public async Task<IActionResult> Get(string currentAccountGid)
        {
            // If no record matches the GUID, the method returns NotFound before it looks up the
            // currency or builds the response.
            var currentAccount = await _currentAccountService.GetCurrentAccountByGuidAsync(currentAccountGid.ToGuid());
            if (currentAccount == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            // The "N" format writes the GUID as 32 hex digits with no hyphens.
            var currentAccountGidString = currentAccount.Gid.ToString("N"); //流水号GID
            var money = currentAccount.Money; //总金额
            var currency = await _currencyService.GetCurrencyByIdAsync(currentAccount.CurrencyId);
            var currencyCode = currency.CurrencyCode; //币种
            var customerId = currentAccount.CustomerId; //客户ID

            // The anonymous object's property names come from the local variables above, so those
            // names become the response's field names.
            return Json(new
            {
                currentAccountGidString,
                money,
                currencyCode,
                customerId
            });
        }

        /// <summary>
        /// 回款列表（待处理）
        /// </summary>
        /// <returns></returns>
        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre(int status = 0)
        {
            var model = new ContractIncomeListPreModel()
            {
                PanelHeadTitle = "合同到款"
            };

            // The status query value is passed to the factory unchanged; the factory fills in the
            // rest of the model.
            model = await _currentAccountModelFactory.PrepareContractIncomeListPreModelAsync(model,status);

            return Json(model);
        }

        /// <summary>
        /// 回款-列表
        /// </summary>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(int status= 0, int salesId = 0, decimal minMoney = 0, decimal maxMoney = 0, string daterange = "", string customerGid = "", string searchText = "", int page = 1, int pageSize = 0)
        {
            // Page and PageSize are set before the query because the service call below reads
            // model.PageIndex and model.PageSize.
            var model = new ContractIncomePagedListModel()
            {
                Page = page,
                PageSize = pageSize
            };

            //可查看的员工ID列表
            var salesIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo, true);
            // A positive salesId narrows the filter to that one person, but only if they are in
            // the caller's visible set. For example, with visible IDs {3,5,8}, salesId 5 gives
            // [5], salesId 9 gives Forbidden, and 0 keeps all three.
            if (salesId > 0)
            {
                if (!salesIds.Contains(salesId))
                {
                    return await ErrorAsync(ResponseCode.Forbidden, "");
                }
                salesIds = [salesId];
            }

            //开始-截止时间
            DateTime? startDate = null;
            DateTime? endDate = null;
            // daterange is split on '-' into a start part and an end part, and each part is parsed
            // on its own. A part that fails to parse leaves its bound null.
            if (!string.IsNullOrEmpty(daterange))
            {
                var ranges = daterange.Split('-');
                if (DateTime.TryParse(ranges[0], out var fromDate))
                { startDate = fromDate.ToUniversalTime(); }
                // The end bound is moved to the last millisecond of the given day so that the
                // whole day is included. For example, a parsed midnight becomes the next midnight
                // minus 1 ms, which is 23:59:59.999 of the same day; both bounds are then
                // converted to UTC.
                if (DateTime.TryParse(ranges[1], out var toDate))
                { endDate = toDate.AddDays(1).AddMilliseconds(-1).ToUniversalTime(); }
            }

            //客户
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            // An unknown or empty customerGid finds no customer, so 0 is passed as the customer
            // filter.
            var customerId = customer?.Id ?? 0;

            //调取流水记录
            var pagedList = await _currentAccountService.GetPagedListAsync(
                0,
                0,
                customerId,
                minMoney,
                maxMoney,
                startDate,
                endDate,
                0,
                salesIds,
                true,
                status,
                searchText,
                model.PageIndex,
                model.PageSize);

            //包装成模型
            model = await _currentAccountModelFactory.PrepareContractIncomePagedListModelAsync(model, pagedList);

            return Json(model);
        }

        /// <summary>
        /// 回款转领用
        /// </summary>
        /// <returns></returns>
        [HttpGet("receive")]
        public async Task<IActionResult> Receive(string currentAccountGid, string customerGid)
        {
            // Both the payment and the target customer must exist before the allotment check or
            // any write happens.
            var currentAccount = await _currentAccountService.GetCurrentAccountByGuidAsync(currentAccountGid.ToGuid());
            if (currentAccount == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            if (customer == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            //判断该回款是否有拆分合同
            if (await HasAllotmentAsync(currentAccount))
            {
                return await ErrorAsync(ResponseCode.InternalServerError, "请先删除已分配金额");
            }

            //更新回款录入
            currentAccount.CustomerId = customer.Id;
            currentAccount.SalesId = CurrentUserinfo.Id;
            currentAccount.UnAllotmentAmount = currentAccount.Money;
            await _currentAccountService.UpdateAsync(currentAccount);

            //计算客户每月统计
            await _customerMonthlyRecordService.CalculateStatAsync(
                        currentAccount.CreatedUtc.ToLocalTime().Year,
                        currentAccount.CreatedUtc.ToLocalTime().Month,
                        customer.Id);

            return Success();
        }

        /// <summary>
        /// 退回回款
        /// </summary>
        /// <returns></returns>
        [HttpGet("Back")]
        public async Task<IActionResult> Back(string currentAccountGid)
        {
            var currentAccount = await _currentAccountService.GetCurrentAccountByGuidAsync(currentAccountGid.ToGuid());
            if (currentAccount == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            //判断该回款是否有拆分合同
            if (await HasAllotmentAsync(currentAccount))
            {
                return await ErrorAsync(ResponseCode.InternalServerError, "请先删除已分配金额");
            }

            // The customer ID is read so that the statistics can be recalculated. CustomerId is
            // not changed here; only SalesId and UnAllotmentAmount are cleared.
            var customerId = currentAccount.CustomerId;
            //更新
            currentAccount.SalesId = 0;
            currentAccount.UnAllotmentAmount = 0;
            await _currentAccountService.UpdateAsync(currentAccount);

            //计算客户每月统计
            await _customerMonthlyRecordService.CalculateStatAsync(
                        currentAccount.CreatedUtc.ToLocalTime().Year,
                        currentAccount.CreatedUtc.ToLocalTime().Month,
                        customerId);

            return Success();
        }

        /// <summary>
        /// Sums Money over every mapping row for the payment and returns true only when the total
        /// is positive. An empty list sums to 0, so the result is false; rows of 300 and -300 also
        /// total 0 and give false.
        /// </summary>
        private async Task<bool> HasAllotmentAsync(CurrentAccount currentAccount)
            => (await _contractCurrentAccountMappingService.GetListByCurrentAccountIdAsync(currentAccount.Id)).Sum(ac => ac.Money) > 0;
    }
}
