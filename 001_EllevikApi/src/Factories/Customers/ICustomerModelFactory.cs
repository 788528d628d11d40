using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Customers;
using Ellevik.Core.Domain.Customers;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Threading.Tasks;
using Ellevik.Core;

namespace Ellevik.Api.Factories.Customers
{
    /// <summary>
    /// 客户 model factory 接口
    /// </summary>
    public partial interface ICustomerModelFactory
    {
        /// <summary>
        /// 准备 客户 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="customer">客户</param>
        /// <returns></returns>
        Task<CustomerModel> PrepareCustomerModelAsync(CustomerModel model, Customer customer);

        /// <summary>
        /// 准备 客户 预载入 模型
        /// </summary>
        /// <param name="preModel">预载入</param>
        /// <returns></returns>
        Task<CustomerListPreModel> PrepareCustomerListPreModelAsync(CustomerListPreModel preModel);

        /// <summary>
        /// 准备 客户 分页列表 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="customerPagedList">客户分页列表</param>
        /// <returns></returns>
        Task<CustomerPagedListModel> PrepareCustomerPagedListModelAsync(CustomerPagedListModel model, IPagedList<Customer> customerPagedList);

        /// <summary>
        /// 准备 客户 详情
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="customer">客户</param>
        /// <returns></returns>
        Task<CustomerDetailModel> PrepareCustomerDetailModelAsync(CustomerDetailModel model, Customer customer);
        /// <summary>
        /// Paged list for a customer's contacts; it follows the same model-plus-paged-list pattern
        /// as PrepareCustomerPagedListModelAsync.
        /// </summary>
        Task<CustomerContactsPagedListModel> PrepareCustomerContactsPagedListModelAsync(CustomerContactsPagedListModel model, IPagedList<CustomerContacts> customerContactsPagedList);
        /// <summary>
        /// Paged list for customer log entries, with the same model-plus-paged-list pattern.
        /// </summary>
        Task<CustomerLogPagedListModel> PrepareCustomerLogPagedListModelAsync(CustomerLogPagedListModel model, IPagedList<CustomerLog> customerLogPagedList);
    }
}
