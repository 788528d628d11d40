/*
 * Prepares payment view models and select lists for the payment screens, and spreads a contract's
 * received amount over its payments. PreparePaymentModelAsync either maps an existing payment or
 * pre-fills a new one with the contract's unpaid freight premium. It then attaches the
 * payment-method and progress-payment option lists built by the two list methods. It offers the
 * customer's fixed deposit only when no active contract of that customer already has a payment
 * using it. CalculateTotalReceivedAmountAsync is separate: it rewrites each payment's TotalMoney
 * from the contract's ReceivedAmount and saves the whole list back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Finance;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Enums;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Finance;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories.Finance
{
    public class PaymentFactory : IPaymentFactory
    {
        #region Fields

        private readonly Services.Common.ICurrencyService _currencyService;
        private readonly Services.Contracts.IContractService _contractService;
        private readonly Services.Customers.ICustomerService _customerService;
        private readonly Services.Finance.IPaymentService _paymentService;
        private readonly Services.Finance.IPaymentMethodService _paymentMethodService;
        private readonly Services.Finance.IProgressPaymentService _progressPaymentService;

        #endregion

        #region Ctor

        public PaymentFactory(ICurrencyService currencyService,
            IContractService contractService,
            ICustomerService customerService,
            IPaymentService paymentService,
            IPaymentMethodService paymentMethodService,
            IProgressPaymentService progressPaymentService)
        {
            _currencyService = currencyService;
            _contractService = contractService;
            _customerService = customerService;
            _paymentService = paymentService;
            _paymentMethodService = paymentMethodService;
            _progressPaymentService = progressPaymentService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prepare PaymentModel.
        /// </summary>
        /// <param name="model">model object.</param>
        /// <param name="payment">payment object.</param>
        public virtual async Task<PaymentModel> PreparePaymentModelAsync(string contractGid, PaymentModel model, Core.Domain.Finance.Payment payment)
        {
            await _currencyService.GetDefaultCurrencyAsync();

            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());

            if (payment == null)
            {
                // For a new payment, the default premium is whatever part of the contract total
                // the existing payments have not yet claimed. For example, a total of 1000 with
                // existing premiums of 300 and 200 gives 500.
                var paymentList = (await _paymentService.GetListByContractIdAsync(contract.Id)).ToList();
                var totalMoney = paymentList.Count == 0 ? 0 : paymentList.Sum(p => p.FreightPremium);

                model.FreightPremium = contract.TotalMoney - totalMoney;
            }
            else
            {
                // For an existing payment the model passed in is replaced by a fresh mapping of
                // the entity, so its earlier values are discarded.
                model = payment.ToModel<PaymentModel>();
            }

            model.ContractGid = contractGid;
            model.PaymentMethodList = await PreparePaymentMethodListAsync();
            model.ProgressPaymentList = await PrepareProgressPaymentListAsync();

            var customer = await _customerService.GetEntityByIdAsync(contract.CustomerId);
            // The fixed-deposit check runs only when the customer holds a deposit. Otherwise the
            // model's fixed-deposit fields stay as they came from the mapping or the caller.
            if (customer.FixedDepositMoney > 0)
            {
                var fixedDepositEnabled = false;

                // Active means a status from ExecutingOrder (inclusive) up to Completed
                // (exclusive), which can include the current contract.
                var activeContracts = (await _contractService
                    .GetListByCustomerIdAsync(customer.Id)).ToList()
                    .FindAll(c => c.ContractStatusId >= (int)ContractStatus.ExecutingOrder && c.ContractStatusId < (int)ContractStatus.Completed);
                foreach (var c in activeContracts)
                {
                    var existingPayments = (await _paymentService
                        .GetListAsync(c.Id)).ToList()
                        .FindAll(p => p.FixedDepositEnabled);

                    // A single fixed-deposit payment on any active contract is enough to stop the
                    // deposit from being offered again.
                    if (!fixedDepositEnabled && existingPayments.Count > 0)
                    {
                        fixedDepositEnabled = true;
                    }
                }

                if (!fixedDepositEnabled)
                {
                    model.FixedDepositMoney = customer.FixedDepositMoney;
                    // The deposit is enabled by default only when it exceeds 10% of TotalMoney
                    // times Rate. For example, a total of 10000 at rate 1.2 gives a threshold of
                    // 1200, so a deposit of 1500 enables it and 1000 does not.
                    model.FixedDepositEnabled = customer.FixedDepositMoney > contract.TotalMoney * contract.Rate * 0.1m;
                }
            }

            return model;
        }

        /// <summary>
        /// Calculate TotalMoney of payments list of a contract.
        /// </summary>
        public virtual async Task CalculateTotalReceivedAmountAsync(int contractId)
        {
            var contract = await _contractService.GetEntityByIdAsync(contractId);
            // The received amount is used as a running balance, consumed by the payments in the
            // order the service returns them.
            var receivedMoney = contract.ReceivedAmount;
            var paymentList = await _paymentService.GetListByContractIdAsync(contract.Id);
            foreach (var p in paymentList)
            {
                // Each payment receives the smaller of its premium and the remaining balance. For
                // example, 700 received against premiums of 500, 400 and 300 gives 500, 200 and 0.
                if (receivedMoney >= p.FreightPremium)
                {
                    p.TotalMoney = p.FreightPremium;
                    receivedMoney -= p.FreightPremium;
                }
                else
                {
                    // A zero or negative balance is clamped so a payment's TotalMoney is never set
                    // below 0. Every later payment then gets 0.
                    p.TotalMoney = receivedMoney > 0 ? receivedMoney : 0;
                    receivedMoney = 0;
                }
            }

            // All payments of the contract are saved together, including those whose TotalMoney
            // became 0.
            await _paymentService.UpdateAsync(paymentList);
        }

        /// <summary>
        /// 准备支付方法列表.
        /// </summary>
        /// <returns>
        /// 返回支付方法列表的集合.
        /// </returns>
        public virtual async Task<IList<SelectListItem>> PreparePaymentMethodListAsync()
        {
            var paymentMethodList = new List<SelectListItem>();
            var paymentMethods = await _paymentMethodService.GetListAsync(false);
            foreach (var paymentMethod in paymentMethods)
            {
                // Each option carries the method name as its text and its Id as a string value,
                // which is what a posted form returns.
                paymentMethodList.Add(new SelectListItem
                    { Text = paymentMethod.PaymentMethodName, Value = paymentMethod.Id.ToString() });
            }

            return paymentMethodList;
        }

        /// <summary>
        /// 准备进度支付方法列表.
        /// </summary>
        /// <returns>
        /// 返回进度支付方法列表的集合.
        /// </returns>
        public virtual async Task<IList<SelectListItem>> PrepareProgressPaymentListAsync()
        {
            var progressPaymentList = new List<SelectListItem>();
            // The FixedDeposit and ManualPayment progress-payment entries are left out of the
            // selectable options, so the user cannot pick them from this list.
            var progressPayments = (await _progressPaymentService
                    .GetListAsync(false)).ToList()
                .FindAll(pp =>
                    pp.Id != (int)Core.Enums.ProgressPayment.FixedDeposit &&
                    pp.Id != (int)Core.Enums.ProgressPayment.ManualPayment);
            foreach (var progressPayment in progressPayments)
            {
                progressPaymentList.Add(new SelectListItem
                    { Text = progressPayment.ProgressPaymentName, Value = progressPayment.Id.ToString() });
            }

            return progressPaymentList;
        }

        #endregion
    }
}
