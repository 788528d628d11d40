using Ellevik.Api.Models.Suppliers;
using Ellevik.Core;
using Ellevik.Core.Domain.Suppliers;

namespace Ellevik.Api.Factories.Suppliers
{
    /// <summary>
    /// Represents the interface of the supplier model factory
    /// </summary>
    public interface ISupplierModelFactory
    {
        /// <summary>
        /// Prepare the supplier model
        /// </summary>
        /// <param name="model">Supplier model</param>
        /// <param name="supplier">Supplier</param>
        /// <returns>Supplier model</returns>
        Task<SupplierModel> PrepareSupplierModelAsync(SupplierModel model, Supplier supplier);

        /// <summary>
        /// Prepare the supplier list pre model
        /// </summary>
        /// <param name="supplierListPreModel">Supplier list pre model</param>
        /// <returns>Supplier list pre model</returns>
        Task<SupplierListPreModel> PrepareSupplierListPreModelAsync(SupplierListPreModel supplierListPreModel);

        /// <summary>
        /// Prepare the supplier paged list model
        /// </summary>
        /// <param name="model">Supplier paged list model</param>
        /// <param name="supplierPagedList">Supplier list</param>
        /// <returns>Supplier paged list model</returns>
        Task<SupplierPagedListModel> PrepareSupplierPagedListModelAsync(SupplierPagedListModel model, IPagedList<Supplier> supplierPagedList);

        /// <summary>
        /// Prepare the supplier detail model
        /// </summary>
        /// <param name="model">Supplier detail model</param>
        /// <param name="supplier">Supplier</param>
        /// <returns>Supplier detail model</returns>
        Task<SupplierDetailModel> PrepareSupplierDetailModelAsync(SupplierDetailModel model, Supplier supplier);

        /// <summary>
        /// Prepare the supplier contacts paged list model
        /// </summary>
        /// <param name="model">Supplier contacts paged list model</param>
        /// <param name="supplierContactsPagedList">Supplier contacts list</param>
        /// <returns>Supplier contacts paged list model</returns>
        Task<SupplierContactsPagedListModel> PrepareSupplierContactsPagedListModelAsync(SupplierContactsPagedListModel model, IPagedList<SupplierContacts> supplierContactsPagedList);

        /// <summary>
        /// Export the supplier info to excel
        /// </summary>
        /// <param name="supplier">Supplier</param>
        /// <param name="categoryId">Product category identifier</param>
        /// <returns>supplier excel file path</returns>
        Task<string> ExportToExcelAsync(Supplier supplier, int categoryId = 0);

        /// <summary>
        /// Get the latest offer by supplierId and productId
        /// </summary>
        /// <param name="supplierId">Supplier identifier</param>
        /// <param name="productId">Product identifier</param>
        /// <returns>latest offer date format</returns>
        Task<string> GetLatestOfferAsync(int supplierId, int productId);
    }
}
