/*
 * Holds a customer's own product list, with category and customer labels alongside the
 * CustomerProductItem entries, and derives from BasePagedModel.
 */
using Ellevik.Api.Framework.Models;
using System.Collections.Generic;

namespace Ellevik.Api.Models.Customers
{
    /// <summary>
    /// 客户自有产品列表模型
    /// </summary>
    public record CustomerProductListModel : BasePagedModel
    {
        public CustomerProductListModel()
        {
            // Starts with an empty list so callers can add items or read the count without a null
            // check, though the public setter can still replace it with null.
            CustomerProductItemList = new List<CustomerProductItem>();
        }

        /// <summary>
        /// 类别名称
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 客户唯一编码
        /// </summary>
        public string CustomerGid { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 商品清单
        /// </summary>
        public IList<CustomerProductItem> CustomerProductItemList { get; set; }
    }
}
