/*
 * Builds the column definitions and row data for tables that list products of one product
 * category. The two TableOptions methods turn the category's parameter flags and its configured
 * display fields into an ordered list of TableOptionsModel columns, each naming a Field key. The
 * paged-list methods fill one dictionary per row under keys that line up with those Field names,
 * so a column shows data only where a row builder writes its key. Display fields come from the
 * display field service for a category and display type, and each row's value for a field is found
 * by matching its Key against order product records or product field records. Each paged-list
 * method returns the model untouched for an empty page, and otherwise sets DataSource and then
 * calls LoadPagedList with the same page. PreparePageDetailModel returns the same field set for
 * one product as name and value pairs.
 */
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Core;
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.PM;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Utility;
using Ellevik.Services.Brands;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories
{
    public partial class ProductDisplayFieldFactory : IProductDisplayFieldFactory
    {
        #region Fields
        /// <summary>
        /// Collaborators the methods below read from; each field here is readonly and is set only
        /// in the constructor.
        /// </summary>
        private readonly IBrandService _brandService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IProductCategoryBomService _productCategoryBomService;
        private readonly IContractService _contractService;
        private readonly ICurrencyService _currencyService;
        private readonly ICustomerProductService _customerProductService;
        private readonly IProductService _productService;
        private readonly IProductCategoryAttributeService _productCategoryAttributeService;
        private readonly IProductCategoryAttributeValueService _productCategoryAttributeValueService;
        private readonly IProductDisplayFieldService _productDisplayFieldService;
        private readonly IProductFieldRecordService _productFieldRecordService;
        private readonly IPictureService _pictureService;
        private readonly IOrderService _orderService;
        private readonly IOrderProductService _orderProductService;
        private readonly IOrderProductAttributeValueService _orderProductAttributeValueService;
        private readonly IOrderProductRecordService _orderProductRecordService;
        private readonly IOrderProductBomService _orderProductBomService;
        private readonly ISupplierService _supplierService;
        private readonly ISupplierQuotationService _supplierQuotationService;
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// Supplies the working language; the supplier quotation list and the page detail read
        /// product field records under that language's id.
        /// </summary>
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Its PrepareProductCategoryParaModelAsync result carries the per-category flags
        /// (ProductNameEnable, BrandEnable, WeightEnable and the like) that decide which columns
        /// and row keys appear.
        /// </summary>
        private readonly IProductCategoryModelFactory _productCategoryModelFactory;
        /// <summary>
        /// Used by the supplier quotation list builder, which passes it the category, the page's
        /// product ids and the display type.
        /// </summary>
        private readonly IProductDisplayFieldValueFactory _productDisplayFieldValueFactory;
        #endregion

        #region Ctor
        /// <summary>
        /// Receives every collaborator by dependency injection and stores each in its matching
        /// field; nothing else happens at construction.
        /// </summary>
        public ProductDisplayFieldFactory(IBrandService brandService,
            IProductCategoryService productCategoryService,
            IProductCategoryBomService productCategoryBomService,
            IContractService contractService,
            ICurrencyService currencyService,
            ICustomerProductService customerProductService,
            IProductService productService,
            IProductCategoryAttributeService productCategoryAttributeService,
            IProductCategoryAttributeValueService productCategoryAttributeValueService,
            IProductDisplayFieldService productDisplayFieldService,
            IProductFieldRecordService productFieldRecordService,
            IPictureService pictureService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            IOrderProductAttributeValueService orderProductAttributeValueService,
            IOrderProductRecordService orderProductRecordService,
            IOrderProductBomService orderProductBomService,
            ISupplierService supplierService,
            ISupplierQuotationService supplierQuotationService,
            ILocalizationService localizationService,
            IWorkContext workContext,
            IProductCategoryModelFactory productCategoryModelFactory,
            IProductDisplayFieldValueFactory productDisplayFieldValueFactory)
        {
            _brandService = brandService;
            _productCategoryService = productCategoryService;
            _productCategoryBomService = productCategoryBomService;
            _contractService = contractService;
            _currencyService = currencyService;
            _customerProductService = customerProductService;
            _productService = productService;
            _productCategoryAttributeService = productCategoryAttributeService;
            _productCategoryAttributeValueService = productCategoryAttributeValueService;
            _productDisplayFieldService = productDisplayFieldService;
            _productFieldRecordService = productFieldRecordService;
            _pictureService = pictureService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _orderProductAttributeValueService = orderProductAttributeValueService;
            _orderProductRecordService = orderProductRecordService;
            _orderProductBomService = orderProductBomService;
            _supplierService = supplierService;
            _supplierQuotationService = supplierQuotationService;
            _localizationService = localizationService;
            _workContext = workContext;
            _productCategoryModelFactory = productCategoryModelFactory;
            _productDisplayFieldValueFactory = productDisplayFieldValueFactory;
        }
        #endregion

        #region Methods

        #region TableOptions
        /// <summary>
        /// TableOptionsModel
        /// </summary>
        public async Task<IList<TableOptionsModel>> PrepareTableOptionsModelAsync(int productCategoryId,
            ProductDisplayFieldType productDisplayFieldType,
            bool orderFieldDisplay = false,
            bool displayPrice = false,
            bool displayContractBatch = false,
            bool displaWeight = false,
            bool displaShippedQuantity = false,
            bool displaUnshippedQuantity = false)
        {
            // The category must exist: its ProductNoLabel, Id and label properties are read below
            // without a null check, so an unknown id ends in a NullReferenceException.
            var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);
            // Flags in this model (name, brand, supplier, weight, net weight, price and cost
            // switches, StockClassificationStatus and SystemName) gate most of the optional
            // columns below.
            var categoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategoryId);
            // Display fields configured for this category and display type; their order becomes
            // the order of the custom columns after the fixed leading ones.
            var productDisplayFields = await _productDisplayFieldService.GetListAsync(productCategoryId, productDisplayFieldType);
            // Columns are returned in the order they are added, so the sequence of blocks below is
            // the column order: optional contract batch, product number, name, brand, display
            // fields, then the type- and flag-dependent columns.
            var tableOptions = new List<TableOptionsModel>();

            // Added first when requested; the production and purchase row builders write
            // contractBatch only when merge is false, so a merged list has no row values for this
            // column.
            if (displayContractBatch)
            {
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "contractBatch",
                    Header = await _localizationService.GetResourceAsync("contracts.contract.fields.contractBatch"),
                    FieldType = "text",
                    Width = "100px"
                });
            }

            // Uses the category's localized ProductNoLabel when one is set and the generic product
            // number resource when the label is null or empty; the product number column itself is
            // always present.
            var productNoHeader = string.IsNullOrEmpty(productCategory.ProductNoLabel) ? await _localizationService.GetResourceAsync("products.product.fields.productNo") : await _localizationService.GetLocalizedAsync(productCategory, x => x.ProductNoLabel); ;
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "productNo",
                Header = productNoHeader,
                FieldType = "text",
                Width = "200px"
            });

            // Name and brand columns follow the same flags the row builders use before adding
            // productName and brandName.
            if (categoryPara.ProductNameEnable)
            {
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "productName",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.productName"),
                    FieldType = "text",
                    Width = "100px"
                });
            }

            // Brand comes after name, so a category with only BrandEnable set still gets brandName
            // right after productNo.
            if (categoryPara.BrandEnable)
            {
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "brandName",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.brandName"),
                    FieldType = "text",
                    Width = "100px"
                });

            }
            // Each display field becomes one column; Field is taken from the attribute Key or the
            // BOM category's SystemName, while the row builders store values under the display
            // field's own Key, so the two must agree for the column to fill.
            foreach (var item in productDisplayFields)
            {
                var key = "";
                // A positive ProductAttributeId marks an attribute-backed field; zero or a
                // negative id sends the field down the BOM branch, which then needs a valid
                // ProductCategoryBomId.
                if (item.ProductAttributeId > 0)
                {
                    var productAttribute = await _productCategoryAttributeService.GetEntityByIdAsync(item.ProductAttributeId);
                    // The attribute must exist, since Key is read from it without a null check;
                    // that Key becomes the column's Field.
                    key = productAttribute.Key;
                    var header = await _localizationService.GetLocalizedAsync(productAttribute, x => x.Name);
                    // FieldType is the control type enum name in lower case, so a member named
                    // TextBox would give "textbox"; Width is copied from the display field
                    // configuration.
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = key,
                        Header = header,
                        FieldType = productAttribute.AttributeControlType.ToString().ToLower(),
                        Width = item.Width
                    });
                }
                else
                {
                    // For a BOM entry the key is the SystemName of the category that entry points
                    // to, read through GetAsync on the pending category lookup; the BOM entry
                    // itself must exist.
                    var productCategoryBom = await _productCategoryBomService.GetEntityByIdAsync(item.ProductCategoryBomId); key = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId).GetAsync(m => m.SystemName);
                    var header = await _localizationService.GetLocalizedAsync(productCategoryBom, x => x.Name);
                    // The header is the BOM entry's localized Name, not the category's;
                    // auto-created entries are typed "boole" and all others "text".
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = key,
                        Header = header,
                        FieldType = productCategoryBom.AutoCreate ? "boole" : "text",
                        Width = item.Width
                    });
                }
            }

            // Pallet columns appear only for the review order list and warehouse arrival order
            // types, and then only when StockClassificationStatus equals the name of
            // StockClassificationStatus.Finished, compared case-sensitively.
            if (productDisplayFieldType == ProductDisplayFieldType.RevieworderList || productDisplayFieldType == ProductDisplayFieldType.WarehousearrivalOrder)
            {
                //板型板号
                if (categoryPara.StockClassificationStatus.Equals(StockClassificationStatus.Finished.ToString()))
                {
                    // The five pallet fields use the same keys that the production and purchase
                    // row builders add to every row, whatever the display type.
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "palletType",
                        Header = await _localizationService.GetResourceAsync("orders.order.fields.palletType"),
                        FieldType = "text",
                        Width = "100px"
                    });
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "palletSize",
                        Header = await _localizationService.GetResourceAsync("orders.order.fields.palletSize"),
                        FieldType = "text",
                        Width = "100px"
                    });
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "palletQuantity",
                        Header = await _localizationService.GetResourceAsync("orders.order.fields.palletQuantity"),
                        FieldType = "text",
                        Width = "100px"
                    });
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "palletNo",
                        Header = await _localizationService.GetResourceAsync("orders.order.fields.palletNo"),
                        FieldType = "text",
                        Width = "100px"
                    });
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "palletDescription",
                        Header = await _localizationService.GetResourceAsync("orders.order.fields.palletDescription"),
                        FieldType = "text",
                        Width = "100px"
                    });
                }
            }

            // Order data columns: supplier, weights, cost and unit price each depend on flags,
            // while the quantity column, with the category's Sku in parentheses, is always added
            // when orderFieldDisplay is true.
            if (orderFieldDisplay)
            {
                //订单数据字段

                //供应商
                if (categoryPara.SupplierEnable && !categoryPara.SystemName.Equals(StockCategory.CarBattery.ToString().ToLowerInvariant())
                    && !categoryPara.SystemName.Equals(StockCategory.NewEnergy.ToString().ToLowerInvariant()))
                {
                    // Supplier name is left out for categories whose SystemName equals the
                    // lower-cased name of StockCategory.CarBattery or StockCategory.NewEnergy,
                    // even with SupplierEnable set; the string comparison is case-sensitive, so
                    // SystemName matches only when stored in lower case.
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "supplierName",
                        Header = await _localizationService.GetResourceAsync("suppliers.supplier.fields.supplierName"),
                        FieldType = "text",
                        Width = "100px"
                    });
                }

                //重量
                if (categoryPara.WeightEnable)
                {
                    // The header joins the localized weight label and weight unit as
                    // "label(unit)"; a label "Weight" and unit "kg" give "Weight(kg)".
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "weight",
                        Header = string.Format("{0}({1})", await _localizationService.GetLocalizedAsync(productCategory, x => x.WeightLabel), await _localizationService.GetLocalizedAsync(productCategory, x => x.WeightSku)),
                        FieldType = "text",
                        Width = "100px"
                    });
                }
                //干重量
                if (categoryPara.NetWeightEnable)
                {
                    //电池
                    if (productCategory.Id == (int)StockCategory.LeadAcidBattery || productCategory.Id == (int)StockCategory.cd || productCategory.Id == (int)StockCategory.Specialmaterial)
                    {
                        // This column needs both NetWeightEnable and a category id equal to one of
                        // three StockCategory members cast to int; the production row builder
                        // fills upBatteryWeight under its own separate id test.
                        tableOptions.Add(new TableOptionsModel()
                        {
                            Field = "upBatteryWeight",
                            Header = string.Format("{0}({1})", await _localizationService.GetResourceAsync("orders.order.fields.upBatteryWeight"), await _localizationService.GetLocalizedAsync(productCategory, x => x.WeightSku)),
                            FieldType = "text",
                            Width = "100px"
                        });
                    }
                }
                //干重量
                if (categoryPara.NetWeightEnable)
                {
                    // Net weight uses the same label(unit) pattern with NetWeightLabel and the
                    // shared weight unit.
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "netWeight",
                        Header = string.Format("{0}({1})", await _localizationService.GetLocalizedAsync(productCategory, x => x.NetWeightLabel), await _localizationService.GetLocalizedAsync(productCategory, x => x.WeightSku)),
                        FieldType = "text",
                        Width = "100px"
                    });
                }
                //成本价
                if (categoryPara.ProductCostEnable)
                {
                    // The cost column header comes from the shared common cost resource rather
                    // than a category label.
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "productCost",
                        Header = await _localizationService.GetResourceAsync("common.cost"),
                        FieldType = "text",
                        Width = "100px"
                    });
                }
                //单价
                if (categoryPara.PriceEnable & displayPrice)
                {
                    // & on two bools acts as a logical AND here, so the unit price column needs
                    // both the category's PriceEnable and the caller's displayPrice.
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "contractPrice",
                        Header = await _localizationService.GetResourceAsync("common.unitPrice"),
                        FieldType = "symbolmoney",
                        Width = "100px"
                    });
                }
                //数量
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "salesQuantity",
                    Header = string.Format("{0}({1})", await _localizationService.GetResourceAsync("common.quantity"), await _localizationService.GetLocalizedAsync(productCategory, x => x.Sku)),
                    FieldType = "text",
                    Width = "100px"
                });
            }

            //已发货数量
            if (displaShippedQuantity)
            {
                // The header is a fixed literal, not a localization resource, so it shows the same
                // text in every language.
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "shippedQuantity",
                    Header = "已发货数量",
                    FieldType = "text",
                    Width = "120px"
                });
            }

            //未发货数量
            if (displaUnshippedQuantity)
            {
                // Typed "number", unlike the shipped quantity column, which is "text"; the header
                // is again a fixed literal.
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "unshippedQuantity",
                    Header = "未发货数量",
                    FieldType = "number",
                    Width = "120px"
                });
            }

            //金额
            if (categoryPara.PriceEnable & displayPrice)
            {
                // Amount uses the same PriceEnable and displayPrice test as the unit price column
                // but sits after the quantity columns.
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "amount",
                    Header = await _localizationService.GetResourceAsync("common.amount"),
                    FieldType = "symbolmoney",
                    Width = "120px"
                });
            }

            //重量
            if (displaWeight)
            {
                //重量
                if (categoryPara.WeightEnable)
                {
                    // This block repeats the weight, up-battery weight and net weight columns of
                    // the order data block with the same fields and headers, so callers can show
                    // weights without the other order columns.
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "weight",
                        Header = string.Format("{0}({1})", await _localizationService.GetLocalizedAsync(productCategory, x => x.WeightLabel), await _localizationService.GetLocalizedAsync(productCategory, x => x.WeightSku)),
                        FieldType = "text",
                        Width = "100px"
                    });
                }
                //干重量
                if (categoryPara.NetWeightEnable)
                {
                    //电池
                    if (productCategory.Id == (int)StockCategory.LeadAcidBattery || productCategory.Id == (int)StockCategory.cd || productCategory.Id == (int)StockCategory.Specialmaterial)
                    {
                        tableOptions.Add(new TableOptionsModel()
                        {
                            Field = "upBatteryWeight",
                            Header = string.Format("{0}({1})", await _localizationService.GetResourceAsync("orders.order.fields.upBatteryWeight"), await _localizationService.GetLocalizedAsync(productCategory, x => x.WeightSku)),
                            FieldType = "text",
                            Width = "100px"
                        });
                    }
                }
                //干重量
                if (categoryPara.NetWeightEnable)
                {
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "netWeight",
                        Header = string.Format("{0}({1})", await _localizationService.GetLocalizedAsync(productCategory, x => x.NetWeightLabel), await _localizationService.GetLocalizedAsync(productCategory, x => x.WeightSku)),
                        FieldType = "text",
                        Width = "100px"
                    });
                }
            }



            // The arrival order view type gets its own unit price and quantity columns at the end,
            // at 80px instead of the 100px used elsewhere.
            if (productDisplayFieldType == ProductDisplayFieldType.WarehousearrivalOrderView)
            {
                //单价
                if (categoryPara.PriceEnable & displayPrice)
                {
                    // Same PriceEnable and displayPrice test as the other price columns.
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "contractPrice",
                        Header = await _localizationService.GetResourceAsync("common.unitPrice"),
                        FieldType = "symbolmoney",
                        Width = "80px"
                    });
                }
                //数量
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "salesQuantity",
                    Header = string.Format("{0}({1})", await _localizationService.GetResourceAsync("common.quantity"), await _localizationService.GetLocalizedAsync(productCategory, x => x.Sku)),
                    FieldType = "text",
                    Width = "80px"
                });

            }
            // The list can be empty of optional columns but always holds at least the product
            // number column.
            return tableOptions;
        }

        /// <summary>
        /// TableOptionsModel
        /// </summary>
        public async Task<IList<TableOptionsModel>> PrepareTableOptionsModelForWarehouseReturnedAsync(int productCategoryId,
            ProductDisplayFieldType productDisplayFieldType)
        {
            // Same three lookups as PrepareTableOptionsModelAsync; this variant takes no flag
            // parameters, has no contract batch, pallet or order data columns, and ends with one
            // fixed column.
            var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);
            var categoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategoryId);
            var productDisplayFields = await _productDisplayFieldService.GetListAsync(productCategoryId, productDisplayFieldType);
            var tableOptions = new List<TableOptionsModel>();
            // Same label choice as the main builder: the category's localized ProductNoLabel when
            // set, else the generic resource.
            var productNoHeader = string.IsNullOrEmpty(productCategory.ProductNoLabel) ? await _localizationService.GetResourceAsync("products.product.fields.productNo") : await _localizationService.GetLocalizedAsync(productCategory, x => x.ProductNoLabel); ;
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "productNo",
                Header = productNoHeader,
                FieldType = "text",
                Width = "200px"
            });

            if (categoryPara.ProductNameEnable)
            {
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "productName",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.productName"),
                    FieldType = "text",
                    Width = "100px"
                });
            }

            if (categoryPara.BrandEnable)
            {
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "brandName",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.brandName"),
                    FieldType = "text",
                    Width = "100px"
                });

            }
            // Display field columns are built exactly as in the main builder, attribute fields by
            // attribute Key and BOM fields by the SystemName of the BOM's category.
            foreach (var item in productDisplayFields)
            {
                var key = "";
                if (item.ProductAttributeId > 0)
                {
                    var productAttribute = await _productCategoryAttributeService.GetEntityByIdAsync(item.ProductAttributeId);
                    key = productAttribute.Key;
                    var header = await _localizationService.GetLocalizedAsync(productAttribute, x => x.Name);
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = key,
                        Header = header,
                        FieldType = productAttribute.AttributeControlType.ToString().ToLower(),
                        Width = item.Width
                    });
                }
                else
                {
                    var productCategoryBom = await _productCategoryBomService.GetEntityByIdAsync(item.ProductCategoryBomId); key = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId).GetAsync(m => m.SystemName);
                    var header = await _localizationService.GetLocalizedAsync(productCategoryBom, x => x.Name);
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = key,
                        Header = header,
                        FieldType = productCategoryBom.AutoCreate ? "boole" : "text",
                        Width = item.Width
                    });
                }
            }

            // Always the last column;
            // PrepareProductDisplayFieldPagedListModelForWarehouseReturnedAsync writes
            // unshippedQuantity into each of its rows.
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "unshippedQuantity",
                Header = "未发货数量",
                FieldType = "number",
                Width = "120px"
            });

            // Returns product number, optional name and brand, the display fields and the
            // unshipped quantity, in that order.
            return tableOptions;
        }

        #endregion

        #region PagedList
        /// <summary>
        /// 生产产品分页列表
        /// </summary>
        public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(
            ProductDisplayFieldPagedListModel model, IPagedList<ProductionProduct> productionProductList,
            ProductDisplayFieldType productDisplayFieldType, bool pictureFormat = true,
            bool forExcel = false, bool merge = false)
        {
            // An empty page returns the model as passed, with DataSource and paging left as the
            // caller set them.
            if (productionProductList.Count == 0)
                return model;

            // Flags come from model.ProductCategoryId, so the caller must set it to the category
            // of the listed products.
            var paraModel = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);

            // The field set is read once and is the same for every row.
            var productDisplayFields =
                await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, productDisplayFieldType);

            // Rows collect here and become DataSource after the loop, one dictionary per
            // production product in page order.
            var list = new List<Dictionary<string, object>>();
            foreach (var productionProduct in productionProductList)
            {
                // The product is read without a null check when ProductNo is taken, so the
                // production product's ProductId must resolve.
                var product = await _productService.GetEntityByIdAsync(productionProduct.ProductId);

                // The order product supplies pallet, weight and record data; it is dereferenced at
                // once, so OrderProductId must resolve.
                var orderProduct = await _orderProductService.GetEntityByIdAsync(productionProduct.OrderProductId);
                // All records of the order product are loaded in one call, with 0 and int.MaxValue
                // as the paging arguments, and then matched by key in memory for each display
                // field.
                var orderProductRecords =
                    (await _orderProductRecordService.GetPagedListAsync(orderProduct.Id, 0, int.MaxValue)).ToList();

                // Every row starts with the production product's id, so row identity follows the
                // production product, not the product.
                var valuePairs = new Dictionary<string, object>
                {
                    { "id", productionProduct.Id }
                };
                // Merged lists skip the contract batch, which also skips the order and contract
                // lookups for each row.
                if (merge == false)
                {
                    var order = await _orderService.GetEntityByIdAsync(orderProduct.OrderId);
                    // The batch is reached through order, then contract; GetAsync projects
                    // ContractBatch from the contract the lookup returns.
                    valuePairs.Add("contractBatch", await _contractService.GetEntityByIdAsync(order.ContractId)
                        .GetAsync(m => m.ContractBatch));
                }

                // productNo is always written, matching the always-present product number column.
                valuePairs.Add("productNo", product.ProductNo);
                if (paraModel.ProductNameEnable)
                    valuePairs.Add("productName", product.ProductName);

                if (paraModel.BrandEnable)
                {
                    // A missing brand leaves brandName null through ?. rather than throwing.
                    var brand = await _brandService.GetEntityByIdAsync(product.BrandId);
                    valuePairs.Add("brandName", brand?.BrandName);
                }

                foreach (var item in productDisplayFields)
                {
                    string text;
                    // For these three keys during Excel export, the stored value is treated as a
                    // picture path: its file name is looked up and, when a picture is found, its
                    // AltAttribute text replaces the value.
                    if (forExcel && (item.Key.Equals("product_pole_direction") ||
                                     item.Key.Equals("product_category_attribute_10") ||
                                     item.Key.Equals(
                                         "product_category_attribute_121"))) //注意：action-button-excel的foreach部分
                    {
                        // Find returns null when no record has this key; ?. then stops the whole
                        // chain, so ToPlaceHolderString is not called and text stays null.
                        text = orderProductRecords.Find(m => m.Key.Equals(item.Key))?.Value.ToPlaceHolderString();
                        // Path.GetFileName returns null for a null path and otherwise strips any
                        // directory, so "images/a.png" becomes "a.png".
                        var path = Path.GetFileName(text);
                        var picture =
                            await _pictureService.GetPictureByFilenameAsync(path);
                        // With no matching picture, the text taken from the record is kept.
                        if (picture != null)
                            text = picture.AltAttribute;
                    }
                    else
                    {
                        // Outside Excel export, or for any other key, the record value is used
                        // through ToPlaceHolderString.
                        text = orderProductRecords.Find(m => m.Key.Equals(item.Key))?.Value.ToPlaceHolderString();
                    }

                    // The first value for a key wins: keys already in the row (id, contractBatch,
                    // productNo, productName, brandName or an earlier field) are not overwritten,
                    // which also keeps Add from throwing on a duplicate.
                    if (!valuePairs.ContainsKey(item.Key))
                        valuePairs.Add(item.Key, text);
                }

                // The pallet type id is resolved among category attribute values.
                var palletType =
                    await _productCategoryAttributeValueService.GetEntityByIdAsync(orderProduct.PalletTypeId);
                // With no pallet type the ?. chain yields null; the literal fallback is passed to
                // ToPlaceHolderString only when a pallet type exists.
                valuePairs.Add("palletType",
                    palletType?.Name.ToPlaceHolderString("无托盘"));
                // These pallet keys and the keys after them use Add, which throws
                // ArgumentException if a display field already took the same key, so display field
                // keys must differ from the fixed keys added after the loop.
                valuePairs.Add("palletSize", orderProduct.PalletSize);
                valuePairs.Add("palletQuantity", orderProduct.PalletQuantity);
                valuePairs.Add("palletNo", orderProduct.PalletNo);
                valuePairs.Add("palletDescription", orderProduct.PalletDescription);

                // Weight and net weight are copied from the order product rather than from the
                // product.
                if (paraModel.WeightEnable)
                    valuePairs.Add("weight", orderProduct.Weight);

                // The pattern test checks the category id against 1, 14 and 37; only then is the
                // up-battery weight looked up.
                if (paraModel.WeightEnable && model.ProductCategoryId is 1 or 14 or 37)
                {
                    // The record under key "upbattery" is read as a product number; a missing
                    // record gives null.
                    var upBatteryId = orderProductRecords.Find(opr => opr.Key.Equals("upbattery"))?.Value;
                    // That number, possibly null, is passed to the product lookup by product
                    // number.
                    var upProduct = await _productService.GetProductByProductNoAsync(upBatteryId);
                    // Uses the found product's Weight, or 0m when the lookup returns null; an
                    // up-battery product weighing 12.5 gives 12.5.
                    valuePairs.Add("upBatteryWeight", upProduct?.Weight ?? 0m);
                }

                // Net weight needs only NetWeightEnable here, with no category id test.
                if (paraModel.NetWeightEnable)
                    valuePairs.Add("netWeight", orderProduct.NetWeight);

                // stockQuantity is always 0 in this list.
                valuePairs.Add("stockQuantity", 0);
                // Formatting with "G29" and parsing back drops trailing zeros, so a sales quantity
                // of 12.500 becomes 12.5; both steps use the current culture, so the decimal
                // separator round-trips.
                valuePairs.Add("salesQuantity", decimal.Parse(productionProduct.SalesQuantity.ToString("G29")));
                // "#0.##" keeps at least one integer digit and at most two decimals, rounding the
                // rest: 3.456 gives "3.46", 5 gives "5", 0.5 gives "0.5"; this value stays a
                // string, unlike salesQuantity.
                valuePairs.Add("inStockQuantity", productionProduct.InStockQuantity.ToString("#0.##"));

                // Each row holds id, the optional batch, name and brand, the display field values,
                // pallet data, weights and the three quantities.
                list.Add(valuePairs);
            }

            // DataSource is set first, then LoadPagedList is given the same page list whose rows
            // were just built.
            model.DataSource = list;
            model.LoadPagedList(productionProductList);
            return model;
        }

        /// <summary>
        /// 采购产品分页列表
        /// </summary>
        public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(
            ProductDisplayFieldPagedListModel model, IPagedList<PurchaseProduct> purchaseProductList,
            ProductDisplayFieldType productDisplayFieldType, bool isFormQuery = true, bool forExcel = false,
            bool merge = false)
        {
            // An empty page returns the model as passed, without any lookups.
            if (purchaseProductList.Count == 0)
                return model;

            // Flags come from model.ProductCategoryId, so the caller must set it to the category
            // of the listed purchase products.
            var categoryParaModel = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);

            var productDisplayFields = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId,
                productDisplayFieldType);
            var productFieldRecordListItems = new List<Dictionary<string, object>>();
            // One row per purchase product, in page order, keyed by the purchase product's id.
            foreach (var pp in purchaseProductList)
            {
                // Product and order product are both dereferenced below without null checks, so
                // both ids must resolve.
                var product = await _productService.GetEntityByIdAsync(pp.ProductId);
                var orderProduct = await _orderProductService.GetEntityByIdAsync(pp.OrderProductId);

                // All records of the order product are loaded once per row and matched by key in
                // memory.
                var orderProductRecords = (await _orderProductRecordService.GetPagedListAsync(orderProduct.Id, 0, int.MaxValue)).ToList();

                var model2 = new Dictionary<string, object>
                {
                    { "id", pp.Id }
                };

                // Merged lists skip the contract batch and its order and contract lookups, as in
                // the production list.
                if (!merge)
                {
                    var order = await _orderService.GetEntityByIdAsync(orderProduct.OrderId);
                    model2.Add("contractBatch", await _contractService.GetEntityByIdAsync(order.ContractId).GetAsync(m => m.ContractBatch));
                }

                model2.Add("productNo", product.ProductNo);
                if (categoryParaModel.ProductNameEnable)
                {
                    model2.Add("productName", product.ProductName);
                }

                // Brand is looked up only when the category enables it.
                if (categoryParaModel.BrandEnable)
                {
                    var brand = await _brandService.GetEntityByIdAsync(product.BrandId);
                    // Here the brand name passes through ToPlaceHolderString; a missing brand
                    // still gives null because ?. stops the chain.
                    model2.Add("brandName", brand?.BrandName.ToPlaceHolderString());
                }

                // Each display field adds at most one key to the row.
                foreach (var item in productDisplayFields)
                {
                    string productFieldRecordValue;
                    // Same Excel picture substitution as the production list: for these three keys
                    // the value's file name is looked up and replaced by the picture's
                    // AltAttribute when found.
                    if (forExcel && (item.Key.Equals("product_pole_direction") ||
                                     item.Key.Equals("product_category_attribute_10") ||
                                     item.Key.Equals("product_category_attribute_121")))
                    {
                        var productFieldRecord = orderProductRecords.Find(pfrv =>
                            pfrv.Key.Equals(item.Key));
                        productFieldRecordValue = productFieldRecord?.Value.ToPlaceHolderString();
                        var filename = Path.GetFileName(productFieldRecordValue);
                        var picture = await _pictureService.GetPictureByFilenameAsync(filename);
                        if (picture != null)
                        {
                            productFieldRecordValue = picture.AltAttribute;
                        }
                    }
                    else
                    {
                        // No matching record gives null, since ?. stops before
                        // ToPlaceHolderString.
                        var productFieldRecord = orderProductRecords.Find(pfrv =>
                            pfrv.Key.Equals(item.Key));
                        productFieldRecordValue = productFieldRecord?.Value.ToPlaceHolderString();
                    }

                    // product_add_water_cap_color is replaced by "-" when the
                    // "product_add_water_cap" record holds either the literal on the left or "No";
                    // a missing controlling record compares as null and leaves the value
                    // unchanged.
                    if (item.Key.Equals("product_add_water_cap_color"))
                    {
                        // == on strings is an exact, case-sensitive comparison, so "no" or "NO"
                        // does not blank the value.
                        if (orderProductRecords.Find(opr => opr.Key.Equals("product_add_water_cap"))?.Value == "无" ||
                            orderProductRecords.Find(opr => opr.Key.Equals("product_add_water_cap"))?.Value == "No")
                        {
                            productFieldRecordValue = "-";
                        }
                    }

                    // product_front_size follows the same rule, controlled by the
                    // product_front_adhesive_label record.
                    if (item.Key.Equals("product_front_size"))
                    {
                        if (orderProductRecords.Find(opr => opr.Key.Equals("product_front_adhesive_label"))?.Value == "无" ||
                            orderProductRecords.Find(opr => opr.Key.Equals("product_front_adhesive_label"))?.Value == "No")
                        {
                            productFieldRecordValue = "-";
                        }
                    }

                    // product_top_size follows the same rule, controlled by the
                    // product_top_adhesive_label record.
                    if (item.Key.Equals("product_top_size"))
                    {
                        if (orderProductRecords.Find(opr => opr.Key.Equals("product_top_adhesive_label"))?.Value == "无" ||
                            orderProductRecords.Find(opr => opr.Key.Equals("product_top_adhesive_label"))?.Value == "No")
                        {
                            productFieldRecordValue = "-";
                        }
                    }

                    // The first value per key wins, as in the production list, so a key already in
                    // the row is not replaced.
                    if (!model2.ContainsKey(item.Key))
                    {
                        model2.Add(item.Key, productFieldRecordValue);
                    }
                }

                var palletType =
                    await _productCategoryAttributeValueService.GetEntityByIdAsync(orderProduct.PalletTypeId);
                // ToPlaceHolderString gets no fallback argument here; a missing pallet type still
                // yields null.
                model2.Add("palletType", palletType?.Name.ToPlaceHolderString());
                model2.Add("palletSize", orderProduct.PalletSize);
                model2.Add("palletQuantity", orderProduct.PalletQuantity);
                model2.Add("palletNo", orderProduct.PalletNo);
                model2.Add("palletDescription", orderProduct.PalletDescription);
                // Available quantity comes from the product record, not the order: Quantity 100
                // and LockQuantity 30 give 70.
                model2.Add("availableQuantity", product.Quantity - product.LockQuantity);
                // Purchase and in-storage quantities are copied unformatted from the purchase
                // product.
                model2.Add("purchaseQuantity", pp.PurchaseQuantity);
                model2.Add("inStorageQuantity", pp.InStorageQuantity);
                // Like the production list, the fixed keys after the loop use Add, so a display
                // field with one of those keys would make Add throw.
                productFieldRecordListItems.Add(model2);
            }

            // DataSource is set first, then LoadPagedList gets the same purchase product page.
            model.DataSource = productFieldRecordListItems;
            model.LoadPagedList(purchaseProductList);

            return model;
        }

        /// <summary>
        /// 供应商产品报价分页列表
        /// </summary>
        public async Task<SupplierProductPricePagedListModel> PrepareProductDisplayFieldPagedListModelAsync(SupplierProductPricePagedListModel model, IPagedList<SupplierProductPrice> supplierProductPriceList, ProductDisplayFieldType productDisplayFieldType, bool pictureFormat = true, bool forExcel = false, bool merge = false)
        {
            // An empty page returns the model as passed, before the quotation is read.
            if (supplierProductPriceList.Count == 0)
            {
                return model;
            }

            // The working language selects which product field records are read for each row.
            var workingLanguage = await _workContext.GetWorkingLanguageAsync();

            // The quotation must exist: its ProductCategoryId and CurrencyId are read without null
            // checks.
            var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(model.SupplierQuotationId);

            // Product ids of the current page, in page order, passed on to the display field value
            // factory.
            var productIds = supplierProductPriceList.Select(spp => { return spp.ProductId; }).ToArray();

            // Flags and display fields come from the quotation's category rather than the model,
            // so every row uses that category's field set.
            var productCategoryParaModel = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(supplierQuotation.ProductCategoryId);
            var productDisplayFieldList = await _productDisplayFieldService.GetListAsync(supplierQuotation.ProductCategoryId, productDisplayFieldType);
            var productDisplayFieldValueList = (await _productDisplayFieldValueFactory.PrepareProductDisplayFieldValueListAsync(supplierQuotation.ProductCategoryId, productIds, productDisplayFieldType)).ToList();

            var dataSource = new List<Dictionary<string, object>>();
            foreach (var supplierProductPrice in supplierProductPriceList)
            {
                // The product must resolve, since its Id and ProductNo are read directly.
                var product = await _productService.GetEntityByIdAsync(supplierProductPrice.ProductId);
                // Values come from product field records in the working language, not from order
                // records, so they describe the product itself.
                var productFieldRecordList = (await _productFieldRecordService.GetListAsync(product.Id, workingLanguage.Id)).ToList();

                // Each row starts with id, product number and the unlocalized Name of the
                // product's own category; that category must exist.
                var record = new Dictionary<string, object>()
                { { "id", supplierProductPrice.Id }, { "productNo", product.ProductNo }, { "categoryName", (await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId)).Name } };

                // productRecord and record refer to the same dictionary; setting record to null
                // and assigning it again later leaves the row's content unchanged, so every Add
                // below lands in the one row added to dataSource.
                Dictionary<string, object> productRecord = record;
                record = null;
                if (productCategoryParaModel.ProductNameEnable)
                {
                    productRecord.Add("productName", product.ProductName);
                }
                // Brand is looked up only when the quotation's category enables it.
                if (productCategoryParaModel.BrandEnable)
                {
                    record = productRecord;
                    // A missing brand gives null through ?., and ToPlaceHolderString is reached
                    // only when a brand exists.
                    record.Add("brandName", (await _brandService.GetEntityByIdAsync(product.BrandId))?.BrandName.ToPlaceHolderString());
                }
                // Display field values are matched by key against the product's records.
                foreach (var item in productDisplayFieldList)
                {
                    var productFieldRecord = productFieldRecordList.Find(pfr => { return pfr.Key.Equals(item.Key); });
                    var value = productFieldRecord?.Value.ToPlaceHolderString();
                    // The first value per key wins, so id, productNo, categoryName, productName
                    // and brandName are not overwritten.
                    if (!productRecord.ContainsKey(item.Key))
                    {
                        productRecord.Add(item.Key, value);
                    }
                }
                record = productRecord;
                // The price is formatted with MoneyToString under the quotation currency's code;
                // the currency is fetched for each row and must exist, since CurrencyCode is read
                // without a null check.
                record.Add("price", supplierProductPrice.Price.MoneyToString(currencyCode: (await _currencyService.GetCurrencyByIdAsync(supplierQuotation.CurrencyId)).CurrencyCode));

                // The row ends with price; Add would throw if a display field had already used the
                // key "price".
                dataSource.Add(productRecord);
            }

            // DataSource is set first, then LoadPagedList gets the same supplier price page.
            model.DataSource = dataSource;
            model.LoadPagedList(supplierProductPriceList);

            return model;
        }

        /// <summary>
        /// 退货订单产品分页列表
        /// </summary>
        public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelForWarehouseReturnedAsync(ProductDisplayFieldPagedListModel model, IPagedList<OrderProduct> orderProductList, ProductDisplayFieldType productDisplayFieldType)
        {
            // An empty page returns the model as passed, before any lookup.
            if (orderProductList.Count == 0)
            {
                return model;
            }

            var order = await _orderService.GetEntityByIdAsync(model.OrderId);

            // Flags come from model.ProductCategoryId, as in the other list builders.
            var productCategoryParaModel = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);
            // The display field set is read once and shared by all rows.
            var productDisplayFieldList = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, productDisplayFieldType);
            var orderProductBomList = (await _orderProductBomService.GetListAsync(orderProductList.Select(op => { return op.Id; }).ToArray())).ToList();
            var customerProductList = (await _customerProductService.GetListByCustomerIdAsync(model.CustomerId)).ToList();

            var dataSource = new List<Dictionary<string, object>>();
            // One row per order product, in page order, keyed by the order product's id.
            foreach (var orderProduct in orderProductList)
            {
                // All records of this order product are loaded in a single call and matched by key
                // in memory below.
                var pagedList = await _orderProductRecordService.GetPagedListAsync(orderProduct.Id, 0, int.MaxValue, false, false);
                var orderProductRecordList = pagedList.ToList();
                var product = await _productService.GetEntityByIdAsync(orderProduct.ProductId);

                var record = new Dictionary<string, object>() { { "id", orderProduct.Id } };

                // orderProductRecord and record refer to the same dictionary; every Add below goes
                // to the row added to dataSource.
                Dictionary<string, object> orderProductRecord = record;
                record = null;
                // gid comes from each row's own order, fetched per row; that order must exist,
                // since Gid is read without a null check.
                orderProductRecord.Add("gid", (await _orderService.GetEntityByIdAsync(orderProduct.OrderId)).Gid.ToString("n"));
                // Product number, name and brand are read from the order product itself, so they
                // show the values stored with the order line rather than the current product.
                orderProductRecord.Add("productNo", orderProduct.ProductNo);
                if (productCategoryParaModel.ProductNameEnable)
                {
                    orderProductRecord.Add("productName", orderProduct.ProductName);
                }
                if (productCategoryParaModel.BrandEnable)
                {
                    orderProductRecord.Add("brandName", orderProduct.BrandName);
                }
                // Display field values are matched by key; the first value per key wins.
                foreach (var item in productDisplayFieldList)
                {
                    var orderProductRecord2 = orderProductRecordList.Find(opr => { return opr.Key.Equals(item.Key); });
                    var value = orderProductRecord2?.Value.ToPlaceHolderString();
                    if (!orderProductRecord.ContainsKey(item.Key))
                    {
                        orderProductRecord.Add(item.Key, value);
                    }
                }
                // sku is added only when StockEnable is set; its value comes from the category
                // model and is the same for every row.
                if (productCategoryParaModel.StockEnable)
                {
                    orderProductRecord.Add("sku", productCategoryParaModel.Sku);
                }
                // Both keys hold sales minus shipped: sales 10 and shipped 4 give 6 for
                // unshippedQuantity and for quantity.
                orderProductRecord.Add("unshippedQuantity", (orderProduct.SalesQuantity - orderProduct.ShippedQuantity));
                orderProductRecord.Add("quantity", (orderProduct.SalesQuantity - orderProduct.ShippedQuantity));

                // unshippedQuantity matches the last column of
                // PrepareTableOptionsModelForWarehouseReturnedAsync.
                dataSource.Add(orderProductRecord);
            }

            // DataSource is set first, then LoadPagedList gets the same order product page.
            model.DataSource = dataSource;
            model.LoadPagedList(orderProductList);

            return model;
        }
        #endregion

        #region PageDetail
        /// <summary>
        /// 准备产品卡页模型
        /// </summary>
        public async Task<List<PageDetailModel>> PreparePageDetailModel(ProductDisplayFieldType productDisplayFieldType,
            int productId)
        {
            // Detail rows for one product: name and brand first when the category enables them,
            // then one row per display field of the category and type, in service order.
            var language = await _workContext.GetWorkingLanguageAsync();
            // The product must exist; its ProductCategoryId picks the flags and the display
            // fields.
            var product = await _productService.GetEntityByIdAsync(productId);
            var categoryParaModel = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(product.ProductCategoryId);
            var productDisplayFields = await _productDisplayFieldService.GetListAsync(product.ProductCategoryId, productDisplayFieldType);
            // Field records are read in the working language, as in the supplier quotation list.
            var productFieldRecords = await _productFieldRecordService.GetListAsync(product.Id, language.Id);

            var pageDetails = new List<PageDetailModel>();
            // Every row here is typed "text", whatever the field's control type.
            if (categoryParaModel.ProductNameEnable)
                pageDetails.Add(new PageDetailModel
                {
                    Name = await _localizationService.GetResourceAsync("products.product.fields.productName"),
                    Value = product.ProductName,
                    FieldType = "text"
                });

            // A missing brand gives null through ?., and "-" is passed to ToPlaceHolderString only
            // when a brand exists.
            if (categoryParaModel.BrandEnable)
                pageDetails.Add(new PageDetailModel
                {
                    Name = await _localizationService.GetResourceAsync("products.product.fields.brandName"),
                    Value = (await _brandService.GetEntityByIdAsync(product.BrandId))?.BrandName.ToPlaceHolderString("-"),
                    FieldType = "text"
                });

            foreach (var item in productDisplayFields)
            {
                // A positive ProductAttributeId marks an attribute field; otherwise the name comes
                // from the category BOM entry.
                string name;
                if (item.ProductAttributeId > 0)
                    name = await _localizationService.GetLocalizedAsync(await _productCategoryAttributeService.GetEntityByIdAsync(item.ProductAttributeId), x => x.Name);
                else
                    name = await _localizationService.GetLocalizedAsync(await _productCategoryBomService.GetEntityByIdAsync(item.ProductCategoryBomId), x => x.Name);

                // Records are matched by key, as in the list builders; no match gives null.
                pageDetails.Add(new PageDetailModel
                {
                    Name = name,
                    Value = productFieldRecords.Find(pfr => pfr.Key.Equals(item.Key))?.Value.ToPlaceHolderString("-"),
                    FieldType = "text"
                });
            }

            // The list holds at most two fixed rows plus one row per display field.
            return pageDetails;
        }
        #endregion

        #endregion
    }
}
