/*
 * Turns product category BOM entities into a single model and a list model.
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
    public partial interface IProductCategoryBomModelFactory
    {
        /// <summary>
        /// The parent product category string comes first, before the model and the entity.
        /// </summary>
        Task<ProductCategoryBomModel> PrepareProductCategoryBomModelAsync(string parentProductCategory, ProductCategoryBomModel model, ProductCategoryBom productCategoryBom);

        Task<ProductCategoryBomListModel> PrepareProductCategoryBomListModelAsync(ProductCategoryBomListModel model, IList<ProductCategoryBom> productCategoryBomList);
    }
}
