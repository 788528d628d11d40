/*
 * Manages the payment plan entries of a contract, where the contract is identified by a GUID
 * string. Every write resolves the contract with GetContractByGuidAsync and, for an edit or a
 * delete, confirms that the payment's ContractId matches. After each insert, update or delete, the
 * action calls CalculateFreightPremiumAsync so the contract's figures are recomputed from the
 * changed rows. The list action joins each payment with its method, progress stage, currency code
 * and creator name. It also returns a canModify flag derived from the contract status.
 */
using Ellevik.Core.Utility;
using Ellevik.Api.Factories.Finance;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Finance;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finance;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Finance;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Finance
{
    /// <summary>
    /// 收付款计划
    /// </summary>
    [Route("api/finance/payment")]
    public class PaymentController : BaseAuthorizeController
    {
        #region 定义

        private readonly IContractService _contractService;
        private readonly ICurrencyService _currencyService;
        private readonly IPaymentService _paymentService;
        private readonly IProgressPaymentService _progressPaymentService;
        private readonly IPaymentMethodService _paymentMethodService;
        private readonly IUserinfoService _userinfoService;
        private readonly IPaymentFactory _paymentFactory;

        #endregion

        #region 构造

        public PaymentController(IContractService contractService,
            ICurrencyService currencyService,
            IPaymentService paymentService,
            IProgressPaymentService progressPaymentService,
            IPaymentMethodService paymentMethodService,
            IUserinfoService userinfoService,
            IPaymentFactory paymentFactory)
        {
            _contractService = contractService;
            _currencyService = currencyService;
            _paymentService = paymentService;
            _progressPaymentService = progressPaymentService;
            _paymentMethodService = paymentMethodService;
            _userinfoService = userinfoService;
            _paymentFactory = paymentFactory;
        }

        #endregion

        #region ICRUD
        /// <summary>
        /// 获取（详情）
        /// </summary>
        /// <param name="idString"></param>
        /// <returns></returns>
        [HttpGet("{idString}")]
        public async Task<IActionResult> Get(string idString, string contractGid)
        {
            // The same id-or-"create" convention as the other detail routes: text that is not a
            // number becomes id 0.
            int.TryParse(idString, out var id);
            var entity = await _paymentService.GetEntityByIdAsync(id);
            if (entity == null && !idString.ToLower().Equals("create"))
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            var model = new PaymentModel();
            // The factory receives contractGid as well as the possibly null entity, so a blank
            // create model can still be tied to its contract.
            model = await _paymentFactory.PreparePaymentModelAsync(contractGid, model, entity);
            return Json(model);
        }

        /// <summary>
        /// 新建（提交）
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post(PaymentModel model)
        {
            var contract = await _contractService.GetContractByGuidAsync(model.ContractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            var entity = model.ToEntity<Payment>();
            // The owner, the contract link, TotalMoney of zero and both timestamps are set on the
            // server, replacing whatever the request mapped into them.
            entity.UserinfoId = CurrentUserinfo.Id;
            entity.ContractId = contract.Id;
            entity.TotalMoney = 0M;
            entity.ModifiedUtc = DateTime.UtcNow;
            entity.CreatedUtc = DateTime.UtcNow;            
            
            await _paymentService.InsertAsync(entity);
            // Recalculation runs after the insert so that it sees the new row. It would read the
            // old set of payments if it ran first.
            await _contractService.CalculateFreightPremiumAsync(contract.Id);
            return Success();
        }

        /// <summary>
        /// 修改（提交）
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] PaymentModel model)
        {
            var contract = await _contractService.GetContractByGuidAsync(model.ContractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            var entity = await _paymentService.GetEntityByIdAsync(id);
            // A payment that exists but belongs to another contract gets the same NotFound as a
            // missing one. An entry therefore cannot be edited through another contract's GUID.
            if (entity == null || entity.ContractId != contract.Id)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            entity = model.ToEntity(entity);
            // ToEntity maps onto the loaded entity. Only the modification time is refreshed here,
            // so CreatedUtc keeps its stored value.
            entity.ModifiedUtc = DateTime.UtcNow;
            await _paymentService.UpdateAsync(entity);
            await _contractService.CalculateFreightPremiumAsync(contract.Id);
            return Success();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id, string contractGid)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            var entity = await _paymentService.GetEntityByIdAsync(id);
            // Deleting also requires the payment to belong to the contract named by contractGid.
            if (entity == null || entity.ContractId != contract.Id)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            await _paymentService.DeleteAsync(entity);
            // The contract figures are recomputed after removal, so the deleted payment no longer
            // counts.
            await _contractService.CalculateFreightPremiumAsync(contract.Id);
            return Success();
        }

        /// <summary>
        /// 集合
        /// </summary>
        /// <param name="contractGid"></param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string contractGid)
        {

            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            // SelectAwait handles one payment at a time and makes its lookups one after another.
            // For 5 payments, that means 5 rounds of method, progress, currency and user lookups.
            // The currency is looked up again for every payment even though all of them use the
            // same contract.CurrencyId.
            var items = await (await _paymentService.GetListAsync(contract.Id)).SelectAwait(async payment =>
            {
                var paymentMethod = await _paymentMethodService.GetEntityByIdAsync(payment.PaymentMethodId);
                var progressPayment = await _progressPaymentService.GetEntityByIdAsync(payment.ProgressPaymentId);
                return new
                {
                    id = payment.Id,
                    progressPayment = progressPayment.ProgressPaymentName,
                    paymentMethod = paymentMethod.PaymentMethodName,
                    freightPremium = payment.FreightPremium,
                    totalMoney = payment.TotalMoney,
                    deadline = payment.Deadline,
                    fixedDepositMoney = payment.FixedDepositMoney,
                    currency = (await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId)).CurrencyCode,
                    description = payment.Description.ToPlaceHolderString(),
                    createUser = (await _userinfoService.GetUserinfoByIdAsync(payment.UserinfoId)).Realname,
                };
            }).ToListAsync();
            // Edits are offered only while the contract status is Draft. Any other status
            // gives canModify false.
            var data = new
            {
                canModify = contract.ContractStatus == ContractStatus.Draft,
                items
            };
            return Json(data);
        }

        #endregion
    }
}
