using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Attributes;
using Ellevik.Api.Models.Customers;
using Ellevik.Core;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Products;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Customers
{
    /// <summary>
    /// 客户 产品 工厂 接口
    /// </summary>
    public partial interface ICustomerProductFactory
    {
        /// <summary>
        /// Overloaded by the Product version below; the two differ only in the element type of the
        /// paged list. Passing a literal null as the second argument matches both and will not
        /// compile without a cast.
        /// </summary>
        Task<CustomerProductPagedListModel> PrepareCustomerProductPagedListModelAsync(CustomerProductPagedListModel model, IPagedList<CustomerProduct> customerProductList);

        /// <summary>
        /// 获取 客户 产品 详情
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        Task<Dictionary<string, object>> GetProductDisplayFieldValueAsync(int categoryId, int productId);

        /// <summary>
        /// 获取 客户 产品 列表
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="categoryId"></param>
        /// <param name="customerProductStatusId"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        Task<IList<CustomerProductParaModel>> GetCustomerProductListAsync(int customerId, int categoryId = 0, int customerProductStatusId = 0, string searchText = "");
        /// <summary>
        /// Overload of the CustomerProduct version above, fed from products instead. It returns the
        /// same model type.
        /// </summary>
        Task<CustomerProductPagedListModel> PrepareCustomerProductPagedListModelAsync(CustomerProductPagedListModel model, IPagedList<Product> productList);
    }
}
