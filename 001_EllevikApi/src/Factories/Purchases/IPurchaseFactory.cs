using Ellevik.Api.Models.Purchases;
using Ellevik.Core;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;

namespace Ellevik.Api.Factories.Purchases
{
    /// <summary>
    /// Represents the interface of the purchase factory
    /// </summary>
    public interface IPurchaseFactory
    {
        /// <summary>
        /// Create purchase
        /// </summary>
        /// <param name="orderList">Order list</param>
        /// <returns>The result</returns>
        Task<bool> CreatePurchaseAsync(IList<Order> orderList);

        /// <summary>
        /// Create purchase
        /// </summary>
        /// <param name="order">Order</param>
        /// <returns>The result</returns>
        Task<bool> CreatePurchaseAsync(Order order);

        /// <summary>
        /// Prepare the purchase list pre model
        /// </summary>
        /// <param name="productCategoryId">Product category identifier</param>
        /// <param name="purchaseListPreModel">Purchase list pre model</param>
        /// <returns>Purchase list pre model</returns>
        Task<PurchaseListPreModel> PreparePurchaseListPreModelAsync(int productCategoryId, PurchaseListPreModel purchaseListPreModel );

        /// <summary>
        /// Prepare the purchase paged list model
        /// </summary>
        /// <param name="model">Purchase paged list model</param>
        /// <param name="purchaseList">Purchase list</param>
        /// <returns>Purchase paged list model</returns>
        Task<PurchasePagedListModel> PreparePurchasePagedListModelAsync(PurchasePagedListModel model, IPagedList<Purchase> purchaseList);

        /// <summary>
        /// Prepare the purchase product paged list model
        /// </summary>
        /// <param name="model">Purchase product paged list model</param>
        /// <param name="purchaseProductList">Purchase product list</param>
        /// <returns>Purchase product paged list model</returns>
        Task<PurchaseProductPagedListModel> PreparePurchaseProductPagedListModelAsync(PurchaseProductPagedListModel model, IPagedList<PurchaseProduct> purchaseProductList);

        /// <summary>
        /// Prepare the purchase detail model
        /// </summary>
        /// <param name="model">Purchase detail model</param>
        /// <param name="purchase">Purchase</param>
        /// <param name="forExcel">Whether to export to excel</param>
        /// <returns>Purchase detail model</returns>
         Task<PurchaseDetailModel> PreparePurchaseDetailModelAsync(PurchaseDetailModel model, Purchase purchase, bool forExcel = false);

        /// <summary>
        /// Prepare the purchase summary detail model
        /// </summary>
        /// <param name="model">Purchase summary detail model</param>
        /// <param name="purchaseProductList">Purchase product list</param>
        /// <param name="purchaseIds">Purchase identifier collection</param>
        /// <param name="merge">Whether to merge duplicate item</param>
        /// <param name="forExcel">Whether to export to excel</param>
        /// <returns>Purchase summary detail model</returns>
        Task<PurchaseSummaryDetailModel> PreparePurchaseSummaryDetailModelAsync(PurchaseSummaryDetailModel model, IList<PurchaseProduct> purchaseProductList, int[] purchaseIds, bool merge = false, bool forExcel = false);

        /// <summary>
        /// Export the purchase data to excel
        /// </summary>
        /// <param name="purchase">Purchase</param>
        /// <returns>High cube excel url</returns>
        Task<string> ExportToExcelAsync(Purchase purchase);

        /// <summary>
        /// Export the purchase summarize data to excel
        /// </summary>
        /// <param name="categoryId">Category identifier</param>
        /// <param name="purchaseIds">Purchase identifier collection</param>
        /// <param name="merge">Whether to merge duplicate item</param>
        /// <returns>High cube excel url (summarize)</returns>
        Task<string> ExportSummarizeToExcelAsync(int categoryId, int[] purchaseIds, bool merge = false);

        /// <summary>
        /// Export custom the purchase data to excel
        /// </summary>
        /// <param name="purchase">Purchase</param>
        /// <param name="productCategory">Product category</param>
        /// <returns>High cube excel url</returns>
        Task<string> ExportCustomToExcelAsync(Purchase purchase, ProductCategory productCategory);

        /// <summary>
        /// Export custom the purchase summarize data to excel
        /// </summary>
        /// <param name="productCategoryId">Product category identifier</param>
        /// <param name="purchaseIds">Purchase identifier collection</param>
        /// <param name="merge">Whether to merge duplicate item</param>
        /// <returns>High cube excel url</returns>
        Task<string> ExportCustomSummarizeToExcelAsync(int productCategoryId, int[] purchaseIds, bool merge = false);
    }
}
