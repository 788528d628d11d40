/*
 * Manages the selectable values of customer attributes and turns them into drop-down items. Values
 * are stored through their own repository, and lists are filtered by AttributeId and ordered by
 * DisplayOrder then Id. The select-list builders sit on top of that list. One takes an attribute
 * id directly; the other first resolves an attribute key through the customer attribute service,
 * then reuses the id-based builder. Each item's text comes from the localization service.
 */
using Ellevik.Core.Domain.Customers;
using Ellevik.Data;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Customers
{
    public class CustomerAttributeValueService : ICustomerAttributeValueService
    {
        #region Fields

        private readonly IRepository<CustomerAttributeValue> _customerAttributeValueRepository;
        /// <summary>
        /// Used only to turn an attribute key into an attribute id for the key-based select list.
        /// </summary>
        private readonly ICustomerAttributeService _customerAttributeService;
        /// <summary>
        /// Supplies the localized Name shown as the text of each select-list item.
        /// </summary>
        private readonly ILocalizationService _localizationService;

        #endregion

        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="customerAttributeValueRepository">Customer attribute value repository</param>
        /// <param name="customerAttributeService">Customer attribute service</param>
        /// <param name="localizationService">Localization service</param>
        public CustomerAttributeValueService(IRepository<CustomerAttributeValue> customerAttributeValueRepository,
            ICustomerAttributeService customerAttributeService, ILocalizationService localizationService)
        {
            _customerAttributeValueRepository = customerAttributeValueRepository;
            _customerAttributeService = customerAttributeService;
            _localizationService = localizationService;
        }

        #endregion

        #region Methods

        public virtual async Task InsertAsync(CustomerAttributeValue entity)
        {
            await _customerAttributeValueRepository.InsertAsync(entity);
        }

        public virtual async Task UpdateAsync(CustomerAttributeValue entity)
        {
            await _customerAttributeValueRepository.UpdateAsync(entity);
        }

        public virtual async Task UpdateAsync(IList<CustomerAttributeValue> entities)
        {
            await _customerAttributeValueRepository.UpdateAsync(entities);
        }

        public virtual async Task DeleteAsync(CustomerAttributeValue entity)
        {
            await _customerAttributeValueRepository.DeleteAsync(entity);
        }

        public virtual async Task<CustomerAttributeValue> GetEntityByIdAsync(int id)
        {
            return await _customerAttributeValueRepository.GetByIdAsync(id, cache => default);
        }

        public virtual async Task<IList<CustomerAttributeValue>> GetListAsync()
        {
            return await _customerAttributeValueRepository.Table
                .OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();
        }

        /// <summary>
        /// Uses the same ordering as the unfiltered list, limited to one attribute; an id with no
        /// values yields an empty list, not null.
        /// </summary>
        public virtual async Task<IList<CustomerAttributeValue>> GetListAsync(int attributeId)
        {
            return await _customerAttributeValueRepository.Table.Where(c => c.AttributeId == attributeId).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();
        }

        public virtual async Task<IEnumerable<SelectListItem>> GetSelectListAsync(int attributeId)
        {
            var customerAttributeValues = await GetListAsync(attributeId);
            // Items keep the order given by GetListAsync. Each Text comes from one awaited
            // localization call per value, and Value carries the Id as a string. Selected mirrors
            // IsPreSelected, so several items may start selected.
            return await customerAttributeValues.SelectAwait(async cav => new SelectListItem
                                                        {
                                                            Text = await _localizationService.GetLocalizedAsync(cav, x => x.Name),
                                                            Value = cav.Id.ToString(),
                                                            Selected = cav.IsPreSelected
                                                        }).ToListAsync();
        }

        public virtual async Task<IEnumerable<SelectListItem>> GetSelectListAsync(string customerAttributeKey)
        {
            var customerAttribute = await _customerAttributeService.GetCustomerAttributeByKeyAsync(customerAttributeKey);
            // An unknown key gives null, while a known attribute without values gives an empty
            // list, so callers must handle both.
            return customerAttribute == null ? null : await GetSelectListAsync(customerAttribute.Id);
        }

        #endregion
    }
}
