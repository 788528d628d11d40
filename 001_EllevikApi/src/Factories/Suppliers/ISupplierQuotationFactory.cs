using Ellevik.Api.Models.Suppliers;
using Ellevik.Core;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Utility;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories.Suppliers
{
    /// <summary>
    /// Represents the interface of the supplier quotation factory
    /// </summary>
    public interface ISupplierQuotationFactory
    {
        /// <summary>
        /// Prepare the supplier quotation list head model
        /// </summary>
        /// <param name="supplierQuotationListPreModel">Supplier quotation list pre model</param>
        /// <returns>Supplier quotation list pre model</returns>
        Task<SupplierQuotationListPreModel> PrepareSupplierQuotationListHeadModelAsync(SupplierQuotationListPreModel supplierQuotationListPreModel);

        /// <summary>
        /// Prepare the supplier quotation paged list model
        /// </summary>
        /// <param name="model">Supplier quotation paged list model</param>
        /// <param name="supplierQuotationList">Supplier quotation list</param>
        /// <returns>Supplier quotation paged list model</returns>
        Task<SupplierQuotationPagedListModel> PrepareSupplierQuotationPagedListModelAsync(SupplierQuotationPagedListModel model, IPagedList<SupplierQuotation> supplierQuotationList);

        /// <summary>
        /// Prepare the supplier quotation model
        /// </summary>
        /// <param name="model">Supplier quotation model</param>
        /// <param name="supplierQuotation">Supplier quotation</param>
        /// <returns>Supplier quotation model</returns>
        Task<SupplierQuotationModel> PrepareSupplierQuotationModelAsync(SupplierQuotationModel model, SupplierQuotation supplierQuotation);

        /// <summary>
        /// According to name to search supplier
        /// </summary>
        /// <param name="searchName">Search name</param>
        /// <returns>suppliers</returns>
        Task<IList<SelectListItem>> PrepareSearchSupplierAsync(string searchName);

        /// <summary>
        /// Prepare the supplier product price paged list model
        /// </summary>
        /// <param name="model">Supplier product price paged list model</param>
        /// <param name="supplierProductPriceList">Supplier product price list</param>
        /// <returns>Supplier product price paged list model</returns>
        Task<SupplierProductPricePagedListModel> PrepareSupplierProductPricePagedListModelAsync(SupplierProductPricePagedListModel model, IPagedList<SupplierProductPrice> supplierProductPriceList);

        /// <summary>
        /// Import the supplier quotation from excel
        /// </summary>
        /// <param name="supplierQuotation">Supplier quotation</param>
        /// <param name="dataList">Excel cell collection</param>
        /// <returns>The import result</returns>
        Task<int> ImportFromExcelAsync(SupplierQuotation supplierQuotation, List<ExcelCellInfo> dataList);
    }
}
