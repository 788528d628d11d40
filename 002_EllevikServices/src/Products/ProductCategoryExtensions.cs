using Ellevik.Core.Domain.Products;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Products
{
    /// <summary>
    /// Product category extensions
    /// </summary>
    public static class ProductCategoryExtensions
    {
        #region category

        /// <summary>
        /// Get formatted category breadcrumb 
        /// </summary>
        /// <param name="productCategory">Category</param>
        /// <param name="productCategoryService">Product category service</param>
        /// <param name="separator">Separator</param>
        /// <param name="languageId">Language identifier for localization</param>
        /// <returns>Formatted breadcrumb</returns>
        public static async Task<string> GetFormattedBreadCrumbAsync(this ProductCategory productCategory, IProductCategoryService productCategoryService,
            string separator = ">>", int languageId = 0)
        {
            // A null category gives "-", whereas the breadcrumb method throws on null.
            if (productCategory == null)
                return "-";

            var result = string.Empty;

            // Hidden categories are always included, so unpublished ancestors still appear in the
            // text.
            var breadcrumb = await GetCategoryBreadCrumbAsync(productCategory, productCategoryService, true);
            for (var i = 0; i <= breadcrumb.Count - 1; i++)
            {
                var categoryName = breadcrumb[i].Name;
                // The first name gets no separator, and later ones are joined with spaces around
                // it. Example: Root, Tools, Drills with ">>" gives "Root >> Tools >> Drills".
                result = string.IsNullOrEmpty(result)
                    ? categoryName
                    : $"{result} {separator} {categoryName}";
            }

            return result;
        }

        /// <summary>
        /// Gets a category breadcrumb
        /// </summary>
        /// <param name="productCategory">Category</param>
        /// <param name="productCategoryService">Product category service</param>
        /// <param name="showHidden">Whether to include unpublished categories</param>
        /// <returns>Categories from the root down to the given category</returns>
        public static async Task<IList<ProductCategory>> GetCategoryBreadCrumbAsync(this ProductCategory productCategory,IProductCategoryService productCategoryService, bool showHidden = false)
        {
            if (productCategory == null)
                throw new ArgumentNullException(nameof(productCategory));

            var result = new List<ProductCategory>();

            //used to prevent circular references
            var alreadyProcessedCategoryIds = new List<int>();

            // The walk stops at a missing parent, at an unpublished category when hidden ones are
            // excluded, or at an id already seen, so a parent cycle ends the loop. An unpublished
            // category cuts off itself and everything above it.
            while (productCategory != null && //not null
                 (showHidden || productCategory.Published) && //published
                   !alreadyProcessedCategoryIds.Contains(productCategory.Id)) //prevent circular references
            {
                result.Add(productCategory);

                alreadyProcessedCategoryIds.Add(productCategory.Id);

                productCategory = await productCategoryService.GetEntityByIdAsync(productCategory.ParentProductCategoryId);
            }

            // Collected from the category up to the root, then reversed so the root comes first.
            result.Reverse();
            return result;
        }

        #endregion
    }
}
