/*
 * Builds the view model for adding or editing a contract discount and supplies the discount
 * dropdown. PrepareContractDiscountModelAsync maps the entity when one is given, sets the contract
 * id, then fills DiscountList through PrepareDiscountListAsync.
 */
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Api.Models.Contracts;
using Ellevik.Services.Discounts;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories
{
    /// <summary>
    /// Represents the contract discount factory implementation
    /// </summary>
    public class ContractDiscountFactory : IContractDiscountFactory
    {
        #region Fields

        private readonly IDiscountService _discountService;

        #endregion

        #region Ctor

        public ContractDiscountFactory(IDiscountService discountService)
        {
            _discountService = discountService;
        }

        #endregion

        #region Methods

        public virtual async Task<ContractDiscountModel> PrepareContractDiscountModelAsync(string contractGid, ContractDiscountModel model, ContractDiscount contractDiscount)
        {
            // A non-null entity replaces the passed model entirely; with no entity the caller's
            // model is reused and must not be null.
            if (contractDiscount != null)
            {
                model = contractDiscount.ToModel<ContractDiscountModel>();
            }
            model.ContractGid = contractGid;

            model.DiscountList = await PrepareDiscountListAsync();

            return model;
        }

        public virtual async Task<IList<SelectListItem>> PrepareDiscountListAsync()
        {
            var discountList = new List<SelectListItem>();
            foreach (var discount in await _discountService.GetListAsync(false))
            {
                // Each option shows the discount name and carries its numeric id as a string,
                // which is what a posted selection will contain.
                discountList.Add(new SelectListItem()
                {
                    Text = discount.DiscountName,
                    Value = discount.Id.ToString()
                });
            }
            return discountList;
        }

        #endregion
    }
}
