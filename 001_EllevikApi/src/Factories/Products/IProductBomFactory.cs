/*
 * Reads a product's bill of materials, renders BOM form HTML for a category, and saves submitted
 * BOM rows.
 */
using System.Collections.Generic;
using Ellevik.Api.Models.Attributes;
using System.Threading.Tasks;
using Ellevik.Api.Models.Products;

namespace Ellevik.Api.Factories.Products
{
    public partial interface IProductBomFactory
    {
        Task<ProductBomModel> PrepareProductBomListModelAsync(int productId);
        Task<string> PrepareProductBomHtmlForFormAsync(int categoryId);
        /// <summary>
        /// isCustomerProduct defaults to false; a customer product save must pass true.
        /// </summary>
        Task InsertOrUpdateProductBomAsync(int productId, List<BomFormModel> bomFormModels, bool isCustomerProduct = false);
    }
}
