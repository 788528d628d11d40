/*
 * Turns product category attributes and their values into view models, with one single-item method
 * and one list method for each level.
 */
using Ellevik.Api.Models.Products;
using Ellevik.Core.Domain.Products;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Products
{
    /// <summary>
    /// 产品工厂-产品类别属性 model 工厂 接口
    /// </summary>
    public partial interface IProductCategoryAttributeModelFactory
    {
        Task<ProductCategoryAttributeModel> PrepareProductCategoryAttributeModelAsync(ProductCategoryAttributeModel model, ProductCategoryAttribute productCategoryAttribute);

        /// <summary>
        /// Takes a plain IList rather than an IPagedList, unlike the paged factories, so no paging
        /// data reaches the list model.
        /// </summary>
        Task<ProductCategoryAttributeListModel> PrepareProductCategoryAttributeListModelAsync(ProductCategoryAttributeListModel model, IList<ProductCategoryAttribute> productCategoryAttributeList);


        Task<ProductCategoryAttributeValueModel> PrepareProductCategoryAttributeValueModelAsync(ProductCategoryAttributeValueModel model, ProductCategoryAttributeValue productCategoryAttributeValue);

        /// <summary>
        /// Like the attribute list, this takes a plain IList of values, not a paged list.
        /// </summary>
        Task<ProductCategoryAttributeValueListModel> PrepareProductCategoryAttributeValueListModelAsync(ProductCategoryAttributeValueListModel model, IList<ProductCategoryAttributeValue> productCategoryAttributeValueList);
    }
}
