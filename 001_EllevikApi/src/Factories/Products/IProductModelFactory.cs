using Ellevik.Api.Framework;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Utility;

namespace Ellevik.Api.Factories.Products
{
    /// <summary>
    /// Represents the interface of the product model factory
    /// </summary>
    public interface IProductModelFactory
    {
        /// <summary>
        /// Prepare the product model
        /// </summary>
        /// <param name="model">Product model</param>
        /// <param name="systemName">System name</param>
        /// <param name="product">Product</param>
        /// <returns>Product model</returns>
        Task<ProductModel> PrepareProductModelAsync(ProductModel model, string systemName, Product product);

        /// <summary>
        /// Post the product model
        /// </summary>
        /// <param name="model">Product model</param>
        /// <param name="method">Submit method</param>
        /// <param name="isCustomerProduct">Whether to sel customer product</param>
        /// <returns>Product model</returns>
        Task<ProductModel> PostProductModelAsync(ProductModel model, SubmitMethod method = SubmitMethod.Create, bool isCustomerProduct = false);

        /// <summary>
        /// Prepare the product list pre model
        /// </summary>
        /// <param name="preModel">Product list pre model</param>
        /// <param name="productCategoryId">Product category identifier</param>
        /// <param name="forExcel">Whether is for excel</param>
        /// <returns>Product list pre model</returns>
        Task<ProductListPreModel> PrepareProductListPreModelAsync(ProductListPreModel preModel, int productCategoryId, bool forExcel = false);

        /// <summary>
        /// Prepare the product paged list model
        /// </summary>
        /// <param name="model">Product paged list model</param>
        /// <param name="productCategoryId">Product category identifier</param>
        /// <param name="productPagedList">Product paged list</param>
        /// <param name="forExcel">Whether is for excel</param>
        /// <returns>Product paged list model</returns>
        Task<ProductPagedListModel> PrepareProductPagedListModelAsync(ProductPagedListModel model, int productCategoryId, IPagedList<Product> productPagedList, bool forExcel = false);

        /// <summary>
        /// Prepare the product detail model
        /// </summary>
        /// <param name="model">Product detail model</param>
        /// <param name="product">Product</param>
        /// <returns>Product detail model</returns>
        Task<ProductDetailModel> PrepareProductDetailModelAsync(ProductDetailModel model, Product product);

        /// <summary>
        /// Automatically calculate weight
        /// </summary>
        /// <param name="productId">Product identifier</param>
        Task AutoCalculateWeightAsync(int productId);

        /// <summary>
        /// Get supplier dictionary key: SupplierName, value: Supplier.Id
        /// </summary>
        /// <param name="productId">Product identifier</param>
        /// <returns>dictionary</returns>
        Task<Dictionary<string, int>> GetSupplierDicAsync(int productId);

        /// <summary>
        /// Get the product picture url
        /// </summary>
        /// <param name="productId">Product identifier</param>
        /// <returns>product picture url</returns>
        Task<string> GetProductPictureUrlAsync(int productId);

        /// <summary>
        /// Get the product item list
        /// </summary>
        /// <param name="productList">Product list</param>
        /// <returns>Product item list</returns>
        Task<IList<ProductItemModel>> GetProductItemListAsync(IList<Product> productList);

        /// <summary>
        /// Prepare the product item model
        /// </summary>
        /// <param name="product">Product</param>
        /// <returns>Product item model</returns>
        Task<ProductItemModel> PrepareProductItemModelAsync(Product product);

        /// <summary>
        /// Set the default product bom
        /// </summary>
        /// <param name="model">Product Model</param>
        /// <param name="productBom">Product bom</param>
        /// <returns>Product model</returns>
        Task<ProductModel> SetDefaultProductBomAsync(ProductModel model, Product productBom);

        /// <summary>
        /// Import the product from excel
        /// </summary>
        /// <param name="productCategoryId">Product category identifier</param>
        /// <param name="list">Excel cell collection</param>
        /// <returns>The import result</returns>
        Task<int> ImportFromExcelAsync(int productCategoryId, List<ExcelCellInfo> list);

        /// <summary>
        /// Export the product list to excel
        /// </summary>
        /// <param name="productCategoryId">Product category identifier</param>
        /// <param name="productPagedList">Product paged list</param>
        /// <returns>Excel byte array and excel name</returns>
        Task<(byte[] excelBytes, string excelName)> ExportToExcelAsync(int productCategoryId, IPagedList<Product> productPagedList);

        /// <summary>
        /// Update the product weight
        /// </summary>
        /// <param name="product">Product</param>
        /// <param name="originalWeight">The original weight</param>
        /// <param name="originalNetWeight">The original net weight</param>
        Task UpdateProductWeightAsync(Product product, decimal originalWeight, decimal originalNetWeight);

        /// <summary>
        /// Generate a new product no
        /// </summary>
        /// <param name="productCategorySystemName">The product category system identifier</param>
        /// <param name="baseProduct">Base product</param>
        /// <param name="model">Product model</param>
        /// <returns>A new product no</returns>
        Task<string> GenerateNewProductNoAsync(string productCategorySystemName, Product baseProduct, ProductModel model);

    }
}
