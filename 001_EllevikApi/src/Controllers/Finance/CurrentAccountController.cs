/*
 * Handles reading, creating, editing, voiding and listing fund transaction records. Creating and
 * editing hand the submitted model to the model factory with a SubmitMethod value. Voiding does
 * not remove a record. It inserts a reversing entry in the opposite direction, flags the original
 * as Deleted and adjusts the bank's Money. When IncomeExpenditureTypeId is 24, it also lowers the
 * customer's FixedDepositMoney. Listing parses optional dates and passes the filters to the
 * service, then the factory shapes the paged model.
 */
using Ellevik.Api.Factories.Finance;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Finance;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Finance;
using Ellevik.Services.Customers;
using Ellevik.Services.Finance;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Finance
{
    /// <summary>
    /// 资金流水接口
    /// </summary>
    [Route("api/finance/currentaccount")]
    public class CurrentAccountController : BaseAuthorizeController
    {
        private readonly ICurrentAccountService _currentAccountService;
        private readonly IBankService _bankService;
        private readonly ICustomerService _customerService;
        private readonly ICurrentAccountModelFactory _currentAccountModelFactory;

        public CurrentAccountController(
            ICurrentAccountService currentAccountService,
            IBankService bankService,
            ICustomerService customerService,
            ICurrentAccountModelFactory currentAccountModelFactory
            )
        {
            _currentAccountService = currentAccountService;
            _bankService = bankService;
            _customerService = customerService;
            _currentAccountModelFactory = currentAccountModelFactory;
        }

        /// <summary>
        /// 获取资金流水信息
        /// </summary>
        /// <param name = "gid" > 资金流水GID，创建为create</param>
        /// <param name="type">income:收入,outlay:支出</param>
        /// <param name="currentAccountTypeId">资金流水类型</param>        /// <param name="bankId">银行ID</param>
        /// <returns></returns>
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid, string type, int currentAccountTypeId = 0, int bankId = 0)
        {
            // A null record is accepted only when gid is "create", compared case-insensitively. In
            // that case the factory receives a null entity together with the defaults taken from
            // the query.
            var currentAccount = await _currentAccountService.GetCurrentAccountByGuidAsync(gid.ToGuid());

            if (currentAccount == null && !gid.ToLower().Equals("create"))
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            //包装模型
            var neModel = new CurrentAccountModel()
            {
                CurrentAccountTypeId = currentAccountTypeId,
                BankId = bankId,
                IsAccountIncome = type.Equals("income")

            };
            var model = await _currentAccountModelFactory.PrepareCurrentAccountModelAsync(neModel, currentAccount);

            return Json(model);
        }

        /// <summary>
        /// 新建信息
        /// </summary>
        /// <param name="model">资金流水模型</param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] CurrentAccountModel model)
        {

            // 保存
            await _currentAccountModelFactory.PostCurrentAccountModelAsync(model, SubmitMethod.Create);

            return Success();
        }

        /// <summary>
        /// 编辑信息
        /// </summary>
        /// <param name="gid">资金流水GID</param>
        /// <param name="model">资金流水模型</param>
        /// <returns></returns>
        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromBody] CurrentAccountModel model)
        {
            // 获取资金流水信息
            var entity = await _currentAccountService.GetCurrentAccountByGuidAsync(gid.ToGuid());
            if (entity == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "currentAccounts.CurrentAccount.Name");
            }

            //验证
            if (model.Money <= 0)
            {
                return await ErrorAsync(ResponseCode.BadRequest, "");
            }

            // 保存
            await _currentAccountModelFactory.PostCurrentAccountModelAsync(model, SubmitMethod.Edit);

            return Success();
        }

        /// <summary>
        /// 作废
        /// </summary>
        /// <param name="gid">资金流水GID</param>
        /// <returns></returns>
        [HttpDelete("{gid}")]
        public async Task<IActionResult> Delete(string gid)
        {
            // 获取资金流水信息
            var currentAccount = await _currentAccountService.GetCurrentAccountByGuidAsync(gid.ToGuid());
            if (currentAccount == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            // A claimed payment, one with SalesId above 0, must first be returned through the
            // contract income Back action, which resets SalesId to 0.
            if (currentAccount.SalesId > 0)
            {
                return await ErrorAsync(ResponseCode.InternalServerError, "已领用到款不能作废，请先退回");
            }

            //获取银行账户
            var bank = await _bankService.GetEntityByIdAsync(currentAccount.BankId);

            //生成充红记录
            var newCurrentAccout = new CurrentAccount()
            {
                CurrentAccountNumber = await _currentAccountService.GenerateCurrentAccountNumberAsync(""),
                UserinfoId = CurrentUserinfo.Id,
                CurrentAccountTypeId = currentAccount.IsAccountIncome ? 2 : 1,
                BankId = currentAccount.BankId,
                CurrencyId = currentAccount.CurrencyId,
                Rate = currentAccount.Rate,
                IsAccountIncome = !currentAccount.IsAccountIncome,
                Money = currentAccount.Money,
                Balance = currentAccount.IsAccountIncome ? bank.Money - currentAccount.Money : bank.Money + currentAccount.Money,
                Description = string.Format("充红字，对应流水号：{0}", currentAccount.CurrentAccountNumber),
            };
            // For IncomeExpenditureTypeId 24 or 14, the reversal's type is overridden to 13 or 12
            // respectively, replacing the 1 or 2 chosen above.
            if (currentAccount.IncomeExpenditureTypeId == 24)
            {
                //固定存款变动
                newCurrentAccout.CurrentAccountTypeId = 13;
            }
            if (currentAccount.IncomeExpenditureTypeId == 14)
            {
                //固定存款变动
                newCurrentAccout.CurrentAccountTypeId = 12;
            }

            await _currentAccountService.InsertAsync(newCurrentAccout, true);

            //更新流水：已删除
            currentAccount.Description = string.Format("作废，对应红字流水号：{0}", newCurrentAccout.CurrentAccountNumber);
            currentAccount.Deleted = true;
            await _currentAccountService.UpdateAsync(currentAccount);

            //更新账户变动金额
            bank.Money = currentAccount.IsAccountIncome ? bank.Money - currentAccount.Money : bank.Money + currentAccount.Money;
            await _bankService.UpdateAsync(bank);

            //更新客户
            if (currentAccount.IncomeExpenditureTypeId == 24)
            {
                var customer = await _customerService.GetEntityByIdAsync(currentAccount.CustomerId);
                if (customer == null)
                {
                    return await ErrorAsync(ResponseCode.InternalServerError, "客户不存在");
                }

                // The deposit is reduced by Money times Rate, rounded to 2 decimals, and not
                // allowed below 0. For example, Money 100 at Rate 6.5 gives 650, so a deposit of
                // 1000 becomes 350 and a deposit of 400 becomes 0. Math.Round on decimal rounds
                // halves to even by default, so 0.125 becomes 0.12.
                var moneyWithRate = Math.Round(currentAccount.Money * currentAccount.Rate, 2);
                if (customer.FixedDepositMoney - moneyWithRate >= 0)
                {
                    customer.FixedDepositMoney -= moneyWithRate;
                }
                else
                {
                    customer.FixedDepositMoney = 0;
                }

                await _customerService.UpdateAsync(customer);
            }

            return Success();
        }

        /// <summary>
        /// 资金流水列表预处理
        /// </summary>
        /// <returns></returns>
        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre()
        {
            var model = await _currentAccountModelFactory.PrepareCurrentAccountListPreModelAsync(new CurrentAccountListPreModel());

            return Json(model);
        }


        /// <summary>
        /// 资金流水列表
        /// </summary>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(int currentAccountTypeId = 0, int bankId = 0, int customerId = 0, string startDate = "", string endDate = "", string searchText = "", int page = 1, int pageSize = 0)
        {
            var model = new CurrentAccountPagedListModel()
            {
                Page = page,
                PageSize = pageSize
            };

            // The customer type filter is always 0 for this list.
            var customerTypeId = 0;

            // The dates are used as parsed, with no UTC conversion or end-of-day extension. An
            // empty or unparsable string gives null.
            DateTime? startTime = DateTime.TryParse(startDate, out var parsedStart) ? parsedStart : null;
            DateTime? endTime = DateTime.TryParse(endDate, out var parsedEnd) ? parsedEnd : null;

            // The money range is passed as 0 and 0, and the sales-ID list, flag and status
            // parameters take their type defaults, so only the type, bank, customer, date, text
            // and paging filters come from the request.
            var pagedList = await _currentAccountService.GetPagedListAsync(
                    currentAccountTypeId,
                    bankId,
                    customerId,
                    0,
                    0,
                    startTime,
                    endTime,
                    customerTypeId,
                    default,
                    default,
                    default,
                    searchText,
                    model.PageIndex,
                    model.PageSize);

            model = await _currentAccountModelFactory.PrepareCurrentAccountPagedListModelAsync(model, pagedList);

            return Json(model);
        }
    }
}
