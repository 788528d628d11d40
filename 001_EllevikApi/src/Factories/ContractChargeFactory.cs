/*
 * Builds the view model for adding or editing a contract charge, along with the charge-type
 * dropdown it needs. PrepareContractChargeModelAsync first sets the mapped fields and the contract
 * id. It then loads the currency list and calls PrepareChargeTypeListAsync with the model's
 * IsIncome flag, so the charge-type options match that flag.
 */
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Api.Models.Contracts;
using Ellevik.Services.Contracts;
using Ellevik.Services.Common;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories
{
    /// <summary>
    /// Represents the contract charge factory implementation
    /// </summary>
    public class ContractChargeFactory : IContractChargeFactory
    {
        #region Fields

        private readonly IChargeTypeService _chargeTypeService;
        private readonly ICurrencyService _currencyService;

        #endregion

        #region Ctor

        public ContractChargeFactory(IChargeTypeService chargeTypeService,
            ICurrencyService currencyService)
        {
            _chargeTypeService = chargeTypeService;
            _currencyService = currencyService;
        }

        #endregion

        #region Methods

        public virtual async Task<ContractChargeModel> PrepareContractChargeModelAsync(string contractGid, ContractChargeModel model, ContractCharge contractCharge)
        {
            // When an entity is given, the mapped model replaces the incoming one entirely, so any
            // values the caller's model carried are dropped; when the entity is null, the caller's
            // model is used and must not be null.
            if (contractCharge != null)
            {
                model = contractCharge.ToModel<ContractChargeModel>();
            }
            // This is set after mapping so the caller's contract id wins over whatever the mapping
            // produced.
            model.ContractGid = contractGid;

            model.CurrencyList = await _currencyService.GetCurrencyListAsync();
            model.ChargeTypeList = await PrepareChargeTypeListAsync(model.IsIncome);

            return model;
        }

        public virtual async Task<IList<SelectListItem>> PrepareChargeTypeListAsync(bool isIncome)
        {
            var chargeTypeList = new List<SelectListItem>();
            foreach (var chargeType in await _chargeTypeService.GetListAsync(isIncome, false))
            {
                chargeTypeList.Add(new SelectListItem()
                {
                    Text = chargeType.ChargeTypeName,
                    Value = chargeType.Id.ToString()
                });
            }
            return chargeTypeList;
        }

        #endregion
    }
}
