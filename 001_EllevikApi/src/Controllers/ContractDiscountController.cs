/*
 * Serves the discounts attached to a contract: one discount's edit model, create, update, delete
 * and a list. Each endpoint resolves the contract from a Gid and answers NotFound when it is
 * missing or, for single discounts, when the discount belongs to another contract. Every discount
 * takes the contract's currency. Insert, update and delete each call CalculateTotalMoneyAsync
 * afterwards, so the contract total is recomputed once the discount change is saved. The list
 * marks whether the contract is still a draft.
 */
using System.Threading.Tasks;
using Ellevik.Api.Factories;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Contracts;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Discounts;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers
{
    [Route("api/contract/discount")]
    public class ContractDiscountController: BaseAuthorizeController
    {
        #region

        private readonly IContractDiscountService _contractDiscountService;
        private readonly IDiscountService _discountService;
        private readonly IContractService _contractService;
        private readonly ICurrencyService _currencyService;
        private readonly IUserinfoService _userinfoService;
        private readonly IContractDiscountFactory _contractDiscountFactory;

        #endregion

        #region

        /// <summary>
        /// Receives the six services through the constructor; the controller keeps no other state.
        /// </summary>
        public ContractDiscountController(IContractDiscountService contractDiscountService, 
            IDiscountService discountService, 
            IContractService contractService, 
            ICurrencyService currencyService, 
            IUserinfoService userinfoService,
            IContractDiscountFactory contractDiscountFactory)
        {
            this._contractDiscountService = contractDiscountService;
            this._discountService = discountService;
            this._contractService = contractService;
            this._currencyService = currencyService;
            this._userinfoService = userinfoService;
            this._contractDiscountFactory = contractDiscountFactory;
        }

        #endregion

        #region API

        /// <summary>
        /// Returns the edit model for one discount, or for a blank one when idString is "create" in
        /// any casing; non-numeric text leaves id at 0.
        /// </summary>
        [HttpGet("{idString}")]
        public async Task<IActionResult> Get(string idString, string contractGid)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            int.TryParse(idString, out var id);
            var contractDiscount = await _contractDiscountService.GetEntityByIdAsync(id);
            if (contractDiscount == null && !idString.ToLower().Equals("create"))
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            // A discount found under another contract is answered with NotFound, so contractGid
            // must name its owner.
            if (contractDiscount != null && contractDiscount.ContractId != contract.Id)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            var model = new ContractDiscountModel();
            model = await _contractDiscountFactory.PrepareContractDiscountModelAsync(contractGid, model, contractDiscount);

            return Json(model);
        }

        /// <summary>
        /// Creates a discount on the contract named by model.ContractGid.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post(ContractDiscountModel model)
        {
            var contract = await _contractService.GetContractByGuidAsync(model.ContractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            
            var entity = model.ToEntity<ContractDiscount>();
            // Owner, contract and currency are set after mapping and replace any model values; a
            // discount is always in the contract's currency.
            entity.UserinfoId = CurrentUserinfo.Id;
            entity.ContractId = contract.Id;
            entity.CurrencyId = contract.CurrencyId;

            await _contractDiscountService.InsertAsync(entity);

            // Runs after the insert so the new discount is included in the recomputed total.
            await _contractService.CalculateTotalMoneyAsync(contract.Id);

            return Success();
        }

        /// <summary>
        /// Updates a discount on the contract named by model.ContractGid, then recomputes that
        /// contract's total.
        /// </summary>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody]ContractDiscountModel model)
        {
            var contract = await _contractService.GetContractByGuidAsync(model.ContractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            // The route id must name a discount that belongs to this contract.
            var entity = await _contractDiscountService.GetEntityByIdAsync(id);
            if (entity == null || entity.ContractId != contract.Id)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            // The record actually updated is the one named by model.Id, so it must also belong to
            // the same contract; the route id only passes the first check.
            entity = await _contractDiscountService.GetEntityByIdAsync(model.Id);
            if (entity == null || entity.ContractId != contract.Id)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            entity = model.ToEntity(entity);

            await _contractDiscountService.UpdateAsync(entity);

            // Recomputed after UpdateAsync so the total reflects the changed amount.
            await _contractService.CalculateTotalMoneyAsync(contract.Id);

            return Success();
        }

        /// <summary>
        /// Deletes a discount only through the contract that owns it; contractGid comes from the
        /// query string.
        /// </summary>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id, string contractGid)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            var contractDiscount = await _contractDiscountService.GetEntityByIdAsync(id);
            if (contractDiscount == null || contractDiscount.ContractId != contract.Id)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            await _contractDiscountService.DeleteAsync(contractDiscount);

            // Recomputed after the delete so the removed discount no longer counts toward the
            // total.
            await _contractService.CalculateTotalMoneyAsync(contract.Id);

            return Success();
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string contractGid)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            // Each discount triggers lookups of its discount definition, the currency and its
            // user; the currency is always the contract's, so that lookup gives the same code for
            // every row.
            var contractDiscounts = await (await _contractDiscountService.GetListAsync(contract.Id)).SelectAwait(
                async contractDiscount =>
                {
                    var discount = await _discountService.GetEntityByIdAsync(contractDiscount.DiscountId);
                    var id = contractDiscount.Id;
                    var discountName = discount.DiscountName;
                    var discountMoney = contractDiscount.DiscountMoney;
                    var currencyCode = (await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId)).CurrencyCode;
                    var description = contractDiscount.Description.ToPlaceHolderString("-");
                    var userinfoName = (await _userinfoService.GetUserinfoByIdAsync(contractDiscount.UserinfoId)).Realname;

                    return new { id, discountName, discountMoney, currencyCode, description, userinfoName };
                }).ToListAsync();

            // showPart is true only while the contract is a Draft.
            var data = new
            {
                showPart = contract.ContractStatus == Core.Domain.Contracts.ContractStatus.Draft,
                contractDiscounts
            };

            return Json(data);
        }

        #endregion
    }
}
