/*
 * Builds the view models for supplier quotations and imports purchase prices for them from a
 * spreadsheet. The list methods produce column headers and row dictionaries, the form method fills
 * option lists, and the search method builds supplier drop-down items. The detail method combines
 * a quotation's summary with a product price table. The import method reads the cells of a sheet,
 * with the first row as headers, and either updates the quotation's existing product prices or
 * queues new ones. It then saves both sets at the end.
 */
using Ellevik.Api.Factories.Products;
using Ellevik.Api.Factories.Suppliers;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Core;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Utility;
using Ellevik.Services.Common;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Routing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.PortableExecutable;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Suppliers
{
    public class SupplierQuotationFactory : ISupplierQuotationFactory
    {
        #region Dependency
        private ISupplierQuotationService _supplierQuotationService;
        private IProductCategoryService _productCategoryService;
        private ICurrencyService _currencyService;
        private ISupplierService _supplierService;
        private ISupplierProductPriceService _supplierProductPriceService;
        private IProductService _productService;
        private Services.Account.IUserinfoService _userinfoService;
        private ILocalizationService _localizationService;
        private IProductCategoryModelFactory _productCategoryModelFactory;
        private IProductDisplayFieldFactory _productDisplayFieldFactory;
        public SupplierQuotationFactory(ISupplierQuotationService supplierQuotationService,
            IProductCategoryService productCategoryService,
            ICurrencyService currencyService,
            ISupplierService supplierService,
            ISupplierProductPriceService supplierProductPriceService,
            IProductService productService,
            Services.Account.IUserinfoService userinfoService,
            ILocalizationService localizationService,
            IProductCategoryModelFactory productCategoryModelFactory,
            IProductDisplayFieldFactory productDisplayFieldFactory)
        {
            _supplierQuotationService = supplierQuotationService;
            _productCategoryService = productCategoryService;
            _currencyService = currencyService;
            _supplierService = supplierService;
            _supplierProductPriceService = supplierProductPriceService;
            _productService = productService;
            _userinfoService = userinfoService;
            _localizationService = localizationService;
            _productCategoryModelFactory = productCategoryModelFactory;
            _productDisplayFieldFactory = productDisplayFieldFactory;
        }

        #endregion

        #region Method

        /// <summary>
        /// Each Field here must equal a key in the row dictionaries built by
        /// PrepareSupplierQuotationPagedListModelAsync, or that column shows no data. The quotation
        /// number and created-time headers come from localization resources, and the other headers
        /// are fixed text. The passed model is changed in place and then returned.
        /// </summary>
        public virtual async Task<SupplierQuotationListPreModel> PrepareSupplierQuotationListHeadModelAsync(SupplierQuotationListPreModel supplierQuotationListPreModel)
        {
            List<TableOptionsModel> tableOptions = new List<TableOptionsModel>();

            tableOptions.Add(new TableOptionsModel() { Field = "quotationNo", Header = await _localizationService.GetResourceAsync("suppliers.supplier.fields.quotationNo"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "categoryName", Header = "报价商品类型", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "areaPrice", Header = "价格区间", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "supplierName", Header = "供应商名称", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "currencyName", Header = "货币类型", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "description", Header = "备注", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "supplierQuotationStatusText", Header = "状态", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "realname", Header = "创建人", FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "createdTime", Header = await _localizationService.GetResourceAsync("common.createdTime"), FieldType = "datetime" });

            supplierQuotationListPreModel.HeaderData = tableOptions;

            return supplierQuotationListPreModel;
        }

        /// <summary>
        /// An empty page returns the model untouched, so DataSource and the paging details are left
        /// as they were. For every quotation, the category, supplier, currency and creator are each
        /// looked up with a separate awaited call.
        /// </summary>
        public virtual async Task<SupplierQuotationPagedListModel> PrepareSupplierQuotationPagedListModelAsync(SupplierQuotationPagedListModel model, IPagedList<SupplierQuotation> supplierQuotationList)
        {
            if (supplierQuotationList.Count == 0)
            {
                return model;
            }

            List<Dictionary<string, object>> dataList = new List<Dictionary<string, object>>();

            foreach (var supplierQuotation in supplierQuotationList)
            {
                var tableRow = new Dictionary<string, object>
                {
                    { "id", supplierQuotation.Id },
                    { "quotationNo", $"N{supplierQuotation.Id.ToString("00000")}" },
                    { "categoryName", (await _productCategoryService.GetEntityByIdAsync(supplierQuotation.ProductCategoryId)).Name },
                    { "areaPrice", $"{supplierQuotation.AreaMinPrice.ToString("#0.####")}<=价格<={supplierQuotation.AreaMaxPrice.ToString("#0.####")}" },
                    { "supplierName", (await _supplierService.GetEntityByIdAsync(supplierQuotation.SupplierId)).SupplierName },
                    { "currencyName", (await _currencyService.GetCurrencyByIdAsync(supplierQuotation.CurrencyId)).CurrencyName },
                    { "description", supplierQuotation.Description },
                    { "supplierQuotationStatusText", supplierQuotation.SupplierQuotationStatus.GetDescription() },
                    { "realname", (await _userinfoService.GetUserinfoByIdAsync(supplierQuotation.UserinfoId)).Realname },
                    { "createdTime", supplierQuotation.CreatedUtc.ToLocalTime() },
                };

                dataList.Add(tableRow);
            }
            model.DataSource = dataList;
            model.LoadPagedList(supplierQuotationList);
            return model;
        }

        public virtual async Task<SupplierQuotationModel> PrepareSupplierQuotationModelAsync(SupplierQuotationModel model, SupplierQuotation supplierQuotation)
        {
            // A null model is replaced with a new one, and a model that is passed in keeps the
            // values already set on it. Only the category and currency option lists are filled
            // here.
            if (model == null)
            {
                model = new SupplierQuotationModel();
            }


            model.ProductCategoryList = await _productCategoryModelFactory.PrepareProductCategoryListAsync();
            model.CurrencyList = await _currencyService.GetCurrencyListAsync();

            return model;
        }

        public virtual async Task<IList<SelectListItem>> PrepareSearchSupplierAsync(string searchName)
        {
            // Value holds the supplier Id as text and Text holds the supplier name, in the order
            // the supplier service returns them.
            List<SelectListItem> SupplierList = new List<SelectListItem>();
            foreach (var supplier in await _supplierService.GetListAsync(searchName, 8))
            {
                SupplierList.Add(new SelectListItem { Value = supplier.Id.ToString(), Text = supplier.SupplierName });
            }
            return SupplierList;
        }


        public virtual async Task<SupplierProductPricePagedListModel> PrepareSupplierProductPricePagedListModelAsync(SupplierProductPricePagedListModel model, IPagedList<SupplierProductPrice> supplierProductPriceList)
        {
            // The quotation is loaded through model.SupplierQuotationId, so the caller must set
            // that Id before calling.
            var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(model.SupplierQuotationId);

            // These lines use the same number and price-range formats as the list rows, so the
            // detail header matches the list.
            model.QuotationNo = $"N{supplierQuotation.Id.ToString("00000")}";
            model.Name = (await _productCategoryService.GetEntityByIdAsync(supplierQuotation.ProductCategoryId)).Name;
            model.AreaPrice = $"{supplierQuotation.AreaMinPrice.ToString("#0.####")}<=价格<={supplierQuotation.AreaMaxPrice.ToString("#0.####")}";
            model.SupplierId = supplierQuotation.SupplierId;
            model.SupplierName = (await _supplierService.GetEntityByIdAsync(supplierQuotation.SupplierId)).SupplierName;
            model.CurrencyName = (await _currencyService.GetCurrencyByIdAsync(supplierQuotation.CurrencyId)).CurrencyName;
            model.Description = supplierQuotation.Description;
            model.SupplierQuotationStatusId = supplierQuotation.SupplierQuotationStatusId;
            model.SupplierQuotationStatusText = supplierQuotation.SupplierQuotationStatus.GetDescription();
            model.Realname = (await _userinfoService.GetUserinfoByIdAsync(supplierQuotation.UserinfoId)).Realname;
            model.CreatedTime = HtmlExtensions.UtcDateTimeToString(supplierQuotation.CreatedUtc);
            // The product table is built only when the page has rows, and otherwise
            // ProductListHead and the data source keep their incoming values.
            if (supplierProductPriceList.Count > 0)
            {
                //处理表头
                model.ProductListHead = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(supplierQuotation.ProductCategoryId, ProductDisplayFieldType.ProductForSupplierNegotiated);
                // The purchase price column is added after the columns set up for this category's
                // display fields, so it appears last.
                model.ProductListHead.Add(new TableOptionsModel() { Field = "price", Header = "采购价", FieldType = "text", Width = "100px" });

                //处理数据源
                model = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(model, supplierProductPriceList, ProductDisplayFieldType.ProductForSupplierNegotiated, true);
            }
            return model;
        }

        /// <summary>
        /// This returns how many data rows had a price applied, counting both updates and new
        /// entries. An empty dataList makes Max throw an InvalidOperationException. A sheet that
        /// has only a header row returns 0 before any stored prices are read or saved.
        /// </summary>
        public virtual async Task<int> ImportFromExcelAsync(SupplierQuotation supplierQuotation, List<ExcelCellInfo> dataList)
        {
            int result = 0;

            int maxRowIndex = dataList.Max(d => d.RowIndex);
            if (maxRowIndex <= 1)
            {
                return result;
            }

            // The category model provides ProductNoLabel, which is the header text that marks the
            // product number column for this quotation's category.
            var productCategoryParaModel = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(supplierQuotation.ProductCategoryId);

            await _supplierService.GetEntityByIdAsync(supplierQuotation.SupplierId);


            // The quotation's existing prices are loaded once. Rows whose product is already
            // listed change those objects in place, and the objects are saved together at the end.
            var temp = await _supplierProductPriceService.GetListAsync(supplierQuotation.Id);
            List<SupplierProductPrice> supplierProductPriceList = temp.ToList();
            List<SupplierProductPrice> addSupplierProductPriceList = new List<SupplierProductPrice>();

            // Data cells are matched to headers by ColumnIndex. A header with no cell in a row
            // yields an empty string, so that row's category or price stays unset.
            List<ExcelCellInfo> headerData = dataList.FindAll(d => d.RowIndex == 1);
            for (int rowIndex = 2; rowIndex <= maxRowIndex; rowIndex++)
            {
                Product product = new Product();
                var rowData = dataList.FindAll(d => d.RowIndex == rowIndex);
                int productCategoryId = 0;
                string productNo = string.Empty;
                decimal price = 0;
                foreach (var title in headerData)
                {
                    var value = rowData.Find(rd => rd.ColumnIndex == title.ColumnIndex)?.Value.Trim() ?? "";
                    switch (title.Value)
                    {
                        case "商品分类":
                            // A category name that is unknown or empty gives 0. Such a row then
                            // fails the category check below, unless the quotation's own category
                            // Id is 0.
                            productCategoryId = (await _productCategoryService.GetProductCategoryByNameAsync(value))?.Id ?? 0;
                            break;
                        case "采购价":
                        case "成本价":
                        case "成本":
                            // "采购价", "成本价" and "成本" are all read as the price, and when several of
                            // these columns are present the last one in header order wins. Text
                            // that fails to parse leaves price at 0, so the row is skipped.
                            // Parsing uses the current culture.
                            decimal.TryParse(value, out price);
                            break;
                        default:
                            break;
                    }
                    // The product number is captured wherever its column sits, and the category
                    // is checked once every header has been visited. Rows from another category
                    // get no product number.
                    if (title.Value == productCategoryParaModel.ProductNoLabel)
                    {
                        productNo = value;
                    }
                }
                if (productCategoryId != supplierQuotation.ProductCategoryId)
                {
                    productNo = string.Empty;
                }

                // A row is used only when it has a product number and a positive price. For
                // example, "A100" with "12.50" in the matching category leads to a product lookup.
                if (!string.IsNullOrWhiteSpace(productNo) && price > 0)
                {
                    Product product2 = await _productService.GetProductByProductNoAsync(productNo);
                    product = product2;
                    // The product must exist, must not be deleted and must be published. Any other
                    // row is left out of the count.
                    if (product != null && !product.Deleted && product.Published)
                    {
                        // Only prices that existed before the import are searched. A product
                        // priced for the first time on two rows therefore gets two new entries.
                        // For a product that already had a price, the last row's price is the one
                        // kept.
                        SupplierProductPrice supplierProductPrice = supplierProductPriceList.Find(spp => spp.ProductId == product.Id);
                        if (supplierProductPrice == null)
                        {
                            addSupplierProductPriceList.Add(new SupplierProductPrice() { SupplierQuotationId = supplierQuotation.Id, ProductId = product.Id, Price = price, CreatedUtc = DateTime.UtcNow });
                        }
                        else
                        {
                            supplierProductPrice.Price = price;
                            supplierProductPrice.CreatedUtc = DateTime.UtcNow;
                        }
                        result++;
                    }
                }
            }
            // All existing records are passed to the update, including those the sheet did not
            // touch, and the new records are inserted afterwards.
            await _supplierProductPriceService.UpdateAsync(supplierProductPriceList);
            await _supplierProductPriceService.InsertAsync(addSupplierProductPriceList);
            return result;
        }

        #endregion




    }
}
