using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Directory;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Api.Factories.Reports
{
    /// <summary>
    /// Represents the interface of the report model factory
    /// </summary>
    public interface IReportModelFactory
    {
        /// <summary>
        /// Prepare the customer report list pre model
        /// </summary>
        /// <param name="preModel">Customer report list pre model</param>
        /// <returns>Customer report list pre model</returns>
        Task<CustomerReportListPreModel> PrepareCustomerReportListPreModelAsync(CustomerReportListPreModel preModel);

        /// <summary>
        /// Prepare the customer report paged list model
        /// </summary>
        /// <param name="model">Customer report paged list model</param>
        /// <param name="customerPagedList">Customer paged list</param>
        /// <param name="storeId">Store identifier</param>
        /// <param name="year">Value of year</param>
        /// <param name="month">Value of month</param>
        /// <param name="salesId">User identifier</param>
        /// <returns>Customer report paged list model</returns>
        Task<CustomerReportPagedListModel> PrepareCustomerReportPagedListModelAsync(CustomerReportPagedListModel model, IPagedList<Customer> customerPagedList, int storeId, int year, int month, int salesId);

        /// <summary>
        /// Prepare the sales report list pre model
        /// </summary>
        /// <param name="preModel">Sales report list pre model</param>
        /// <returns>Sales report list pre model</returns>
        Task<SalesReportListPreModel> PrepareSalesReportListPreModelAsync(SalesReportListPreModel preModel);

        /// <summary>
        /// Prepare the sales report paged list model
        /// </summary>
        /// <param name="model">Sales report paged list model</param>
        /// <param name="userinfoIds">Userinfo identifier collection</param>
        /// <param name="userinfoPagedList">Userinfo paged list</param>
        /// <returns>Sales report paged list model</returns>
        Task<SalesReportPagedListModel> PrepareSalesReportPagedListModelAsync(SalesReportPagedListModel model, int[] userinfoIds, IPagedList<Userinfo> userinfoPagedList);

        /// <summary>
        /// Prepare the performance report list pre model
        /// </summary>
        /// <param name="preModel">Performance report list pre model</param>
        /// <param name="forExcel">Whether is for excel</param>
        /// <returns>Performance report list pre model</returns>
        Task<PerformanceReportListPreModel> PreparePerformanceReportListPreModelAsync(PerformanceReportListPreModel preModel, bool forExcel = false);

        /// <summary>
        /// Prepare the performance report paged list model
        /// </summary>
        /// <param name="model">Performance report paged list model</param>
        /// <param name="contractPagedList">Contract paged list</param>
        /// <param name="forExcel">Whether is for excel</param>
        /// <returns>Performance report paged list model</returns>
        Task<PerformanceReportPagedListModel> PreparePerformanceReportPagedListModelAsync(PerformanceReportPagedListModel model, IPagedList<Contract> contractPagedList, bool forExcel = false);

        /// <summary>
        /// Export the performance report list to excel
        /// </summary>
        /// <param name="model">Performance report paged list model</param>
        /// <returns>Excel url</returns>
        Task<string> ExportPerformanceReportToExcelAsync(PerformanceReportPagedListModel model);

        /// <summary>
        /// Prepare the contract receivable report list pre model
        /// </summary>
        /// <param name="preModel">Contract receivable report list pre model</param>
        /// <param name="forExcel">Whether is for excel</param>
        /// <returns>Contract receivable report list pre model</returns>
        Task<ContractReceivableReportListPreModel> PrepareContractReceivableReportListPreModelAsync(ContractReceivableReportListPreModel preModel, bool forExcel = false);

        /// <summary>
        /// Prepare the contract receivable report paged list model
        /// </summary>
        /// <param name="model">Contract receivable report paged list model</param>
        /// <param name="userinfoIds">Userinfo identifier collection</param>
        /// <param name="contractList">Contract list</param>
        /// <param name="storeId">Store identifier</param>
        /// <param name="salesId">Userinfo identifier</param>
        /// <param name="searchText">Search text</param>
        /// <param name="forExcel">Whether is for excel</param>
        /// <returns>Contract receivable report paged list model</returns>
        Task<ContractReceivableReportPagedListModel> PrepareContractReceivableReportPagedListModelAsync(ContractReceivableReportPagedListModel model, int[] userinfoIds, IList<Contract> contractList, int storeId = 0, int salesId = 0, string searchText = "", bool forExcel = false);

        /// <summary>
        /// Export the contract receivable report list to excel
        /// </summary>
        /// <param name="model">Contract receivable report paged list model</param>
        /// <returns>Excel url</returns>
        Task<string> ExportContractReceivableReportToExcelAsync(ContractReceivableReportPagedListModel model);

        /// <summary>
        /// Prepare the country report paged list model
        /// </summary>
        /// <param name="model">Country report paged list model</param>
        /// <param name="countryList">Country list</param>
        /// <param name="begin">Begin datetime</param>
        /// <param name="end">End datetime</param>
        /// <returns>Country report paged list model</returns>
        Task<CountryReportPagedListModel> PrepareCountryReportPagedListModel(CountryReportPagedListModel model, IList<Country> countryList, DateTime begin, DateTime end);

        /// <summary>
        /// Prepare the freight forwarder stats detail model
        /// </summary>
        /// <param name="freightForwarder">Freight forward</param>
        /// <param name="year">Value of year</param>
        /// <param name="month">Value of month</param>
        /// <param name="status">Logistics container status</param>
        /// <returns>Freight forward details</returns>
        Task<Object> PrepareFreightForwarderStatsDetailAsync(FreightForwarder freightForwarder, int year, int month, int status);

        /// <summary>
        /// Prepare the shipment report list pre model
        /// </summary>
        /// <param name="preModel">Shipment report list pre model</param>
        /// <param name="forExcel">Whether is for excel</param>
        /// <returns>Shipment report list pre model</returns>
        Task<ShipmentReportListPreModel> PrepareShipmentReportListPreModelAsync(ShipmentReportListPreModel preModel, bool forExcel = false);

        /// <summary>
        /// Prepare the shipment report paged list model
        /// </summary>
        /// <param name="model">Shipment report paged list model</param>
        /// <param name="logisticsContainerProductPagedList">Logistics container product paged list</param>
        /// <param name="forExcel">Whether is for excel</param>
        /// <returns>Shipment report paged list model</returns>
        Task<ShipmentReportPagedListModel> PrepareShipmentReportPagedListModelAsync(ShipmentReportPagedListModel model, IPagedList<LogisticsContainerProduct> logisticsContainerProductPagedList, bool forExcel = false);

        /// <summary>
        /// Export the shipment report list to excel
        /// </summary>
        /// <param name="model">Shipment report paged list model</param>
        /// <returns>Excel url</returns>
        Task<string> ExportShipmentReportToExcelAsync(ShipmentReportPagedListModel model);

        /// <summary>
        /// Prepare the order items report list pre model
        /// </summary>
        /// <param name="preModel">Order items report list pre model</param>
        /// <param name="forExcel">Whether is for excel</param>
        /// <returns>Order items report list pre model</returns>
        Task<OrderItemsReportListPreModel> PrepareOrderItemsReportListPreModelAsync(OrderItemsReportListPreModel preModel, bool forExcel = false);

        /// <summary>
        /// Prepare the order items report paged list model
        /// </summary>
        /// <param name="model">Order items report paged list model</param>
        /// <param name="orderProductPagedList">OrderProduct paged list</param>
        /// <param name="forExcel">Whether is for excel</param>
        /// <returns>Order items report paged list model</returns>
        Task<OrderItemsReportPagedListModel> PrepareOrderItemsReportPagedListModelAsync(OrderItemsReportPagedListModel model, IPagedList<OrderProduct> orderProductPagedList, bool forExcel = false);

        /// <summary>
        /// Export the order items report list to excel
        /// </summary>
        /// <param name="model">Order items report paged list model</param>
        /// <returns>Excel url</returns>
        Task<string> ExportOrderItemsReportToExcelAsync(OrderItemsReportPagedListModel model);

        /// <summary>
        /// Prepare the receivable report list pre model
        /// </summary>
        /// <param name="preModel">Receivable report list pre model</param>
        /// <returns>Receivable report list pre model</returns>
        Task<ReceivableReportListPreModel> PrepareReceivableReportListPreModelAsync(ReceivableReportListPreModel preModel);

        /// <summary>
        /// Prepare the receivable report detail model
        /// </summary>
        /// <param name="model">Receivable report detail model</param>
        /// <returns>Receivable report detail model</returns>
        Task<ReceivableReportDetailModel> PrepareReceivableReportDetailModelAsync(ReceivableReportDetailModel model);

        /// <summary>
        /// Export the receivable report list to excel
        /// </summary>
        /// <param name="model">Receivable report detail model</param>
        /// <returns>Excel url</returns>
        Task<string> ExportReceivableReportToExcelAsync(ReceivableReportDetailModel model);

        /// <summary>
        /// Prepare the customer receivable report list pre model
        /// </summary>
        /// <param name="preModel">Customer receivable report list pre model</param>
        /// <param name="forExcel">Whether is for excel</param>
        /// <returns>Customer receivable report list pre model</returns>
        Task<CustomerReceivableReportListPreModel> PrepareCustomerReceivableReportListPreModelAsync(CustomerReceivableReportListPreModel preModel, bool forExcel = false);

        /// <summary>
        /// Prepare the customer receivable report paged list model
        /// </summary>
        /// <param name="model">Customer receivable report paged list model</param>
        /// <param name="customerPagedList">Customer paged list</param>
        /// <param name="storeId">Store identifier</param>
        /// <param name="year">Value of year</param>
        /// <param name="month">Value of month</param>
        /// <param name="salesId">User identifier</param>
        /// <returns>Customer receivable report paged list model</returns>
        Task<CustomerReceivableReportPagedListModel> PrepareCustomerReceivableReportPagedListModelAsync(CustomerReceivableReportPagedListModel model, IPagedList<Customer> customerPagedList, int storeId, int year, int month, int salesId);

        /// <summary>
        /// Export the customer receivable report to excel
        /// </summary>
        /// <param name="model">Customer receivable report paged list model</param>
        /// <returns>Excel url</returns>
        Task<string> ExportCustomerReceivableReportToExcelAsync(CustomerReceivableReportPagedListModel model);
    }
}
