using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Api.Models.Configuration;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Api.Factories.Configuration
{
    /// <summary>
    /// Represents the customer attribute model factory
    /// </summary>
    public partial interface ICustomerAttributeModelFactory
    {
        /// <summary>
        /// Prepare customer attribute model
        /// </summary>
        /// <param name="model">Customer attribute model</param>
        /// <param name="customerAttribute">Customer attribute</param>
        /// <returns>Customer attribute model</returns>
        Task<CustomerAttributeModel> PrepareCustomerAttributeModelAsync(CustomerAttributeModel model, CustomerAttribute customerAttribute);

        /// <summary>
        /// Takes a plain IList, not an IPagedList, unlike the other paged-list factories, so any
        /// paging comes from the implementation rather than the caller.
        /// </summary>
        Task<CustomerAttributePagedListModel> PrepareCustomerAttributePagedListModelAsync(CustomerAttributePagedListModel model, IList<CustomerAttribute> customerAttributeList);

        /// <summary>
        /// Fills the model for a single value belonging to a customer attribute.
        /// </summary>
        Task<CustomerAttributeValueModel> PrepareCustomerAttributeValueModelAsync(CustomerAttributeValueModel model, CustomerAttributeValue customerAttributeValue);

        /// <summary>
        /// Also takes a plain IList rather than an IPagedList.
        /// </summary>
        Task<CustomerAttributeValuePagedListModel> PrepareCustomerAttributeValuePagedListModelAsync(CustomerAttributeValuePagedListModel model, IList<CustomerAttributeValue> customerAttributeValueList);
    }
}
