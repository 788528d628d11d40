/*
 * Lets a current account's money be split across a customer's contracts as allotment records, each
 * linking one contract to the account with an amount. GET finds the account by its GUID, sums its
 * existing records, and returns the remaining balance, the contracts it can still allot to, and
 * the allotments already made. POST checks the requested amounts against that balance and the
 * allowed contracts, inserts new records, and recalculates each touched contract's received
 * amount. DELETE removes one record and runs the same recalculations. After POST or DELETE, the
 * account's UnAllotmentAmount is reset to Money minus the sum of its remaining records.
 */
using Microsoft.AspNetCore.Mvc;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Utility;
using Ellevik.Services.Finance;
using Ellevik.Services.Customers;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Api.Models.Finance;
using Ellevik.Api.Factories.Finance;

namespace Ellevik.Api.Controllers.Finance
{
    [Route("api/finance/contractallotment")]
    public class ContractAllotmentController : BaseAuthorizeController
    {
        #region Fields
        private readonly ICurrentAccountService _currentAccountService;
        private readonly ICustomerService _customerService;
        private readonly ICurrencyService _currencyService;
        /// <summary>
        /// Holds the allotment records, queried per current account and inserted or deleted one at
        /// a time.
        /// </summary>
        private readonly IContractCurrentAccountService _contractCurrentAccountMappingService;
        private readonly IContractService _contractService;
        private readonly IPaymentFactory _paymentFactory;
        #endregion

        #region Ctor
        public ContractAllotmentController(ICurrentAccountService currentAccountService, ICustomerService customerService, ICurrencyService currencyService, IContractCurrentAccountService contractCurrentAccountMappingService, IContractService contractService, IPaymentFactory paymentFactory)
        {
            _currentAccountService = currentAccountService;
            _customerService = customerService;
            _currencyService = currencyService;
            _contractCurrentAccountMappingService = contractCurrentAccountMappingService;
            _contractService = contractService;
            _paymentFactory = paymentFactory;
        }
        #endregion


        [HttpGet("{currentAccountGid}")]
        public async Task<IActionResult> Get(string currentAccountGid)
        {
            // The route segment is converted with ToGuid. An account that cannot be found returns
            // NotFound before any other lookup.
            var currentAccount = await _currentAccountService.GetCurrentAccountByGuidAsync(currentAccountGid.ToGuid());
            if (currentAccount == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            IList<ContractCurrentAccount>? contractCurrentAccounts = await _contractCurrentAccountMappingService.GetListByCurrentAccountIdAsync(currentAccount.Id);
            var contractCurrentAccountMappingList = contractCurrentAccounts.ToList();
            // Starting at zero means an account with no records reports its whole Money as
            // balance.
            decimal totalAllotmentMoney = 0;
            if (contractCurrentAccountMappingList.Count > 0)
            {
                totalAllotmentMoney = contractCurrentAccountMappingList.Sum(m => m.Money);
            }
            // These contract ids, along with the account's CompleteAllotment flag, select the
            // customer's contracts that are offered for allotment.
            var contractIds = contractCurrentAccountMappingList.Select(pca => pca.ContractId).ToArray();

            IList<Contract>? contractList = await _contractService.GetAllotmentListByCustomerIdAsync(currentAccount.CustomerId, contractIds, currentAccount.CompleteAllotment);

            // AllotmentBalance is clamped at zero: Money 1000 with records totalling 1200 gives 0,
            // not -200. LockAllotmentOperate is true only when the first record found for that
            // contract has a positive amount; with no record, the null comparison yields false. In
            // ContractCurrentAccountList, Id carries the record's own id, not the contract id,
            // which is the value DELETE expects.
            ContractAllotmentMoneyModel model = new ContractAllotmentMoneyModel
            {
                CurrentAccountGid = currentAccount!.Gid.ToString("N"),
                CustomerName = (await _customerService.GetEntityByIdAsync(currentAccount.CustomerId))!.CustomerName,
                Money = currentAccount.Money,
                CompleteAllotment = currentAccount.CompleteAllotment,
                AllotmentBalance = currentAccount.Money - totalAllotmentMoney > 0 ? currentAccount.Money - totalAllotmentMoney : 0,
                CurrencyCode = (await _currencyService.GetCurrencyByIdAsync(currentAccount.CurrencyId))!.CurrencyCode,
                AllotmentContractList = await contractList.SelectAwait(async c => new AllotmentContractModel
                {
                    Id = c.Id,
                    ContractNo = c.ContractNo,
                    ContractName = c.ContractName,
                    ContractBatch = c.ContractBatch,
                    ReceivedAmount = c.ReceivedAmount,
                    CurrencyCode = (await _currencyService.GetCurrencyByIdAsync(c.CurrencyId))!.CurrencyCode,
                    Balance = 0,
                    LockAllotmentOperate = contractCurrentAccountMappingList.Find(pca => pca.ContractId == c.Id)?.Money > 0,
                    UnlockOperate = c.ContractStatus != ContractStatus.Completed,
                    ContractCompleted = c.ContractStatus == ContractStatus.Completed,
                    ContractStatusText = EnumUti.GetDescription(c.ContractStatus)
                }).ToListAsync(),
                ContractCurrentAccountList = await contractCurrentAccountMappingList.SelectAwait(async ccam => {
                    // Each record is resolved to its contract, and its currency is looked up
                    // through the record's own current account.
                    var contract = await _contractService.GetEntityByIdAsync(ccam.ContractId);
                    var currentAccount = await _currentAccountService.GetEntityByIdAsync(ccam.CurrentAccountId);
                    var currency = await _currencyService.GetCurrencyByIdAsync(currentAccount!.CurrencyId);
                    return new AllotmentContractModel
                    {
                        Id = ccam.Id,
                        ContractNo = contract!.ContractNo,
                        ContractName = contract.ContractName,
                        ContractBatch = contract.ContractBatch,
                        CurrencyCode = currency!.CurrencyCode,
                        AllotmentMoney = ccam.Money,
                        ContractCompleted = contract.ContractStatus == ContractStatus.Completed
                    };
                }).ToListAsync()
            };
            return Json(model);
        }

        [HttpPost("{currentAccountGid}")]
        public async Task<IActionResult> Post(string currentAccountGid, ContractAllotmentMoneyModel model)
        {
            var currentAccount = await _currentAccountService.GetCurrentAccountByGuidAsync(currentAccountGid.ToGuid());
            if (currentAccount == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            // Only positive amounts count, and each is rounded to two places before adding.
            // decimal.Round rounds half to even, so 10.005 adds 10.00 and 10.015 adds 10.02.
            decimal allotmentMoneyTotal = 0;
            foreach (var allotmentContract in model.AllotmentContractList)
            {
                if (allotmentContract.AllotmentMoney.HasValue && allotmentContract.AllotmentMoney > 0)
                {
                    allotmentMoneyTotal += decimal.Round(allotmentContract.AllotmentMoney.Value, 2);
                }
            }
            // A request with no positive amount is refused with Forbidden.
            if(allotmentMoneyTotal == 0)
            {
                return await ErrorAsync(ResponseCode.Forbidden, "请输入分配金额");
            }
            var existingAllotments = await _contractCurrentAccountMappingService.GetListByCurrentAccountIdAsync(currentAccount.Id);
            // Example: Money 1000 with existing records of 300 and 200 leaves 500, so a request
            // totalling 600 is refused.
            decimal allotmentBalance = currentAccount.Money - existingAllotments.Sum(m => m.Money);
            if(allotmentMoneyTotal > allotmentBalance)
            {
                return await ErrorAsync(ResponseCode.Forbidden, "分配金额不能大于可分配金额");
            }
            // Rebuilds the same contract list GET offers. Any positive line naming a contract
            // outside it makes the request fail with NotFound before anything is written.
            var allowedContractIds = (await _contractService.GetAllotmentListByCustomerIdAsync(currentAccount.CustomerId, existingAllotments.Select(m => m.ContractId).ToArray(), currentAccount.CompleteAllotment)).Select(c => c.Id).ToList();
            if (model.AllotmentContractList.Any(ac => ac.AllotmentMoney.HasValue && ac.AllotmentMoney > 0 && !allowedContractIds.Contains(ac.Id)))
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            foreach (var allotmentContract in model.AllotmentContractList)
            {
                var contractId = allotmentContract.Id;
                if (allotmentContract.AllotmentMoney.HasValue && allotmentContract.AllotmentMoney > 0)
                {
                    // The stored amount is rounded the same way as the validated total, so the
                    // inserted records sum to exactly what was checked. The account's Rate is
                    // copied onto the record at insert time.
                    var contractCurrentAccount = new ContractCurrentAccount
                    {
                        ContractId = contractId,
                        CurrentAccountId = currentAccount.Id,
                        Money = decimal.Round(allotmentContract.AllotmentMoney.Value, 2),
                        Rate = currentAccount.Rate,
                        CreatedUtc = DateTime.UtcNow
                    };
                    await _contractCurrentAccountMappingService.InsertAsync(contractCurrentAccount);

                    // These run after each insert so the contract's received totals include the
                    // new record.
                    await _contractService.CalculateTotalReceivedAmountAsync(contractId);
                    await _paymentFactory.CalculateTotalReceivedAmountAsync(contractId);
                }
            }

            decimal totalAllotmentMoney;
            // The records are re-read after the inserts so the new total includes them.
            var contractCurrentAccounts = await _contractCurrentAccountMappingService.GetListByCurrentAccountIdAsync(currentAccount.Id);
            var contractCurrentAccountMappingList = contractCurrentAccounts.ToList();
            if (contractCurrentAccountMappingList.Count > 0)
            {
                totalAllotmentMoney = contractCurrentAccountMappingList.Sum(ac => ac.Money);
            }
            else
            {
                totalAllotmentMoney = 0;
            }
            // CompleteAllotment is true only on exact equality. For example, Money 1000 with
            // records summing to 1000 sets it, and 999.99 does not.
            currentAccount.UnAllotmentAmount = currentAccount.Money - totalAllotmentMoney;
            currentAccount.CompleteAllotment = currentAccount.Money == totalAllotmentMoney;
            await _currentAccountService.UpdateAsync(currentAccount);

            return Success();
        }

        [HttpDelete("{contractCurrentAccountId}")]
        public async Task<IActionResult> Delete(int contractCurrentAccountId)
        {
            // The id is a record id, as returned in ContractCurrentAccountList, not a contract id.
            var contractCurrentAccountMapping = await _contractCurrentAccountMappingService.GetEntityByIdAsync(contractCurrentAccountId);
            if (contractCurrentAccountMapping == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }

            var contract = await _contractService.GetEntityByIdAsync(contractCurrentAccountMapping.ContractId);
            // A missing contract, or one marked Completed, blocks deletion with Forbidden and
            // leaves the record untouched.
            if (contract == null || contract.ContractStatus == ContractStatus.Completed)
            {
                return await ErrorAsync(ResponseCode.Forbidden, "不能删除已结清合同的分配金额");
            }
            // Deleting first means the re-sum on the account below no longer counts this record.
            await _contractCurrentAccountMappingService.DeleteAsync(contractCurrentAccountMapping);
            var currentAccount = await _currentAccountService.GetEntityByIdAsync(contractCurrentAccountMapping.CurrentAccountId);
            // The flag is cleared unconditionally, and UnAllotmentAmount becomes Money minus the
            // records that remain.
            currentAccount!.CompleteAllotment = false;
            currentAccount.UnAllotmentAmount = currentAccount.Money - (await _contractCurrentAccountMappingService.GetListByCurrentAccountIdAsync(currentAccount.Id)).Sum(ac => ac.Money);
            await _currentAccountService.UpdateAsync(currentAccount);
            // The contract's received totals are recalculated after the account update so they
            // reflect the removed record.
            await _contractService.CalculateTotalReceivedAmountAsync(contractCurrentAccountMapping.ContractId);
            await _paymentFactory.CalculateTotalReceivedAmountAsync(contractCurrentAccountMapping.ContractId);

            return Success();
        }
    }
}
