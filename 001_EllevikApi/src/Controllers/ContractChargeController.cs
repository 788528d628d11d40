/*
 * Serves the charges attached to a contract: one charge's edit model, create, update, delete and a
 * list for display. Every endpoint first resolves the contract from a Gid and answers NotFound if
 * it is missing. Get, Put and Delete then load the charge by id and also answer NotFound when it
 * belongs to a different contract. Writes fix the exchange rate from either the contract or the
 * chosen currency. The list builds display rows by looking up the charge type, currency and user
 * of each charge.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Factories;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Contracts;
using Ellevik.Core.Domain.Security;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Security;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers
{
    [Route("api/contract/charge")]
    public class ContractChargeController: BaseAuthorizeController
    {
        #region

        private readonly IContractChargeService _contractChargeService;
        private readonly IChargeTypeService _chargeTypeService;
        private readonly IContractService _contractService;
        private readonly ICurrencyService _currencyService;
        private readonly IUserinfoService _userinfoService;
        private readonly IPermissionService _permissionService;
        private readonly IContractChargeFactory _contractChargeFactory;

        #endregion

        #region

        /// <summary>
        /// Receives all seven services through the constructor and keeps them in read-only fields;
        /// the controller holds no other state.
        /// </summary>
        public ContractChargeController(IContractChargeService contractChargeService, 
            IChargeTypeService chargeTypeService,
            IContractService contractService, 
            ICurrencyService currencyService, 
            IUserinfoService userinfoService,
            IPermissionService permissionService,
            IContractChargeFactory contractChargeFactory)
        {
            this._contractChargeService = contractChargeService;
            this._chargeTypeService = chargeTypeService;
            this._contractService = contractService;
            this._currencyService = currencyService;
            this._userinfoService = userinfoService;
            this._permissionService = permissionService;
            this._contractChargeFactory = contractChargeFactory;
        }

        #endregion

        #region API

        /// <summary>
        /// Returns the edit model for one charge, or for a blank charge when idString is "create",
        /// so one route serves both editing and creating.
        /// </summary>
        [HttpGet("{idString}")]
        public async Task<IActionResult> Get(string idString, string contractGid, bool isIncome = false)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            // Text that is not a number, such as "create", leaves id at 0.
            int.TryParse(idString, out int id);
            var contractCharge = await _contractChargeService.GetEntityByIdAsync(id);
            // The create case is matched after ToLower, so "Create" is accepted too; any other id
            // with no charge answers NotFound.
            if (contractCharge == null&& !idString.ToLower().Equals("create"))
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            // A charge that exists under another contract is reported as NotFound, so the
            // contractGid in the query must be the charge's owner.
            if (contractCharge != null && contractCharge.ContractId != contract.Id)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            // IsIncome comes from the query and seeds the model before the factory fills it from
            // contractGid and the loaded charge, which is null in the create case.
            var model = new ContractChargeModel { IsIncome = isIncome };
            model = await _contractChargeFactory.PrepareContractChargeModelAsync(contractGid, model, contractCharge);

            return Json(model);
        }

        /// <summary>
        /// Creates a charge on the contract named by model.ContractGid.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post(ContractChargeModel model)
        {
            var contract = await _contractService.GetContractByGuidAsync(model.ContractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            var currency = await _currencyService.GetCurrencyByIdAsync(model.CurrencyId);
            var entity = model.ToEntity<Core.Domain.Contracts.ContractCharge>();
            // Owner, contract and creation time are assigned after mapping, so they replace
            // whatever the model carried.
            entity.UserinfoId = CurrentUserinfo.Id;
            entity.ContractId = contract.Id;
            // A charge in the contract's own currency reuses the contract's rate; any other
            // currency takes that currency's stored rate. Example: a contract in currency 2 at
            // rate 6.5 gives a currency-2 charge rate 6.5, while a currency-3 charge gets currency
            // 3's rate.
            entity.Rate = model.CurrencyId == contract.CurrencyId ? contract.Rate : currency.Rate;
            entity.CreatedUtc = DateTime.UtcNow;

            await _contractChargeService.InsertAsync(entity);

            return Success();
        }

        /// <summary>
        /// The route id must name a charge that belongs to the contract in model.ContractGid;
        /// otherwise the answer is NotFound.
        /// </summary>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody]ContractChargeModel model)
        {
            var contract = await _contractService.GetContractByGuidAsync(model.ContractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            var entity = await _contractChargeService.GetEntityByIdAsync(id);
            if (entity == null || entity.ContractId != contract.Id)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            var currency = await _currencyService.GetCurrencyByIdAsync(model.CurrencyId);
            entity = model.ToEntity(entity);
            // Same rate rule as Post, applied again on each update with the current rates.
            entity.Rate = model.CurrencyId == contract.CurrencyId ? contract.Rate : currency.Rate;
            entity.CreatedUtc = DateTime.UtcNow;

            await _contractChargeService.UpdateAsync(entity);

            return Success();
        }

        /// <summary>
        /// contractGid arrives in the query string and scopes the delete, so a charge is removed
        /// only through the contract that owns it.
        /// </summary>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id, string contractGid)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            var contractCharge = await _contractChargeService.GetEntityByIdAsync(id);
            if (contractCharge == null || contractCharge.ContractId != contract.Id)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            await _contractChargeService.DeleteAsync(contractCharge);

            return Success();
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string contractGid)
        {
            // Runs the read permission check for "contract_charge" before anything is loaded; it
            // is the only endpoint in this controller that calls it.
            await _permissionService.AuthorizeAsync("contract_charge", PermissionType.Read);

            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            // SelectAwait awaits the projection for each charge in turn, doing three lookups per
            // charge (charge type, currency, user), so the cost grows with the number of charges.
            var contractCharges = await (await _contractChargeService.GetListAsync(contract.Id)).SelectAwait(
                async contractCharge =>
                {
                    var chargeType = await _chargeTypeService.GetEntityByIdAsync(contractCharge.ChargeTypeId);
                    var id = contractCharge.Id;
                    var chargeTypeName = chargeType.ChargeTypeName;
                    var isIncome = contractCharge.IsIncome;
                    var chargeMoney = contractCharge.ChargeMoney;
                    var currencyCode = (await _currencyService.GetCurrencyByIdAsync(contractCharge.CurrencyId)).CurrencyCode;
                    var description = contractCharge.Description.ToPlaceHolderString("-");
                    var isPaid = contractCharge.Paid;
                    // ToLocalTime converts the stored UTC time to the server's local time zone.
                    var createdUtc = contractCharge.CreatedUtc.ToLocalTime();
                    var userinfoName = (await _userinfoService.GetUserinfoByIdAsync(contractCharge.UserinfoId)).Realname;

                    return new { id, chargeTypeName, isIncome, chargeMoney, currencyCode, description, isPaid, createdUtc, userinfoName };
                }).ToListAsync();

            // deletable is false only while the contract is in ExecutingOrder.
            var data = new
            {
                deletable = contract.ContractStatus != Core.Domain.Contracts.ContractStatus.ExecutingOrder,
                contractCharges
            };

            return Json(data);
        }

        #endregion
    }
}
