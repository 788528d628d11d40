using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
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
using System.Threading.Tasks;

namespace Ellevik.Api.Factories
{
    public partial class ProductDisplayFieldFactory : IProductDisplayFieldFactory
    {
        #region Fields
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
        private readonly IWorkContext _workContext;
        private readonly IProductCategoryModelFactory _productCategoryModelFactory;
        private readonly IProductDisplayFieldValueFactory _productDisplayFieldValueFactory;
        #endregion

        #region Ctor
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
            // Builds the column list for a product table; the list order is the column order on
            // screen. productCategoryId must name an existing category, because its properties are
            // read below without a null check.
            var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);
            var categoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategoryId);
            // Configured display fields for this category and screen type. Each one becomes a
            // column after the fixed product number, name and brand columns.
            var productDisplayFields = await _productDisplayFieldService.GetListAsync(productCategoryId, productDisplayFieldType);
            var tableOptions = new List<TableOptionsModel>();

            // When requested, the contract batch column is the first column, placed before the
            // product number.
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

            // Uses the category's own product number label when it has one; a null or empty label
            // falls back to the shared resource text.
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
            // Each display field points either at a category attribute (ProductAttributeId > 0) or
            // at a category BOM entry, and the two kinds produce different column keys and types.
            foreach (var item in productDisplayFields)
            {
                var key = "";
                if (item.ProductAttributeId > 0)
                {
                    var productAttribute = await _productCategoryAttributeService.GetEntityByIdAsync(item.ProductAttributeId);
                    // The attribute key becomes the field name, so row data must carry a property
                    // with this exact key.
                    key = productAttribute.Key;
                    var header = await _localizationService.GetLocalizedAsync(productAttribute, x => x.Name);
                    // FieldType is the control type's enum name in lower case, and Width comes
                    // from the display field record rather than a fixed value.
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
                    // For a BOM entry, the field name is the SystemName of the category the BOM
                    // points to, not the BOM's own name.
                    var productCategoryBom = await _productCategoryBomService.GetEntityByIdAsync(item.ProductCategoryBomId); key = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId).GetAsync(m => m.SystemName);
                    var header = await _localizationService.GetLocalizedAsync(productCategoryBom, x => x.Name);
                    // AutoCreate BOM entries are shown as "boole" columns and all others as text.
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = key,
                        Header = header,
                        FieldType = productCategoryBom.AutoCreate ? "boole" : "text",
                        Width = item.Width
                    });
                }
            }

            // Pallet columns apply only to the review order list and the warehouse arrival order.
            // Within those, only finished-product categories get them, matched by comparing the
            // stock classification with the enum name as a case-sensitive string.
            if (productDisplayFieldType == ProductDisplayFieldType.RevieworderList || productDisplayFieldType == ProductDisplayFieldType.WarehousearrivalOrder)
            {
                //板型板号
                if (categoryPara.StockClassificationStatus.Equals(StockClassificationStatus.Finished.ToString()))
                {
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

            // Order data columns. Their order is supplier, weight, battery weight, net weight,
            // cost, unit price and quantity.
            if (orderFieldDisplay)
            {
                //订单数据字段

                //供应商
                if (categoryPara.SupplierEnable && !categoryPara.SystemName.Equals(StockCategory.CarBattery.ToString().ToLowerInvariant())
                    && !categoryPara.SystemName.Equals(StockCategory.NewEnergy.ToString().ToLowerInvariant()))
                {
                    // Car battery and new energy categories never get a supplier column, even when
                    // the supplier setting is on. The match is against the lower-case enum name,
                    // so SystemName must be stored in lower case for the exclusion to apply.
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
                    // The header joins the localized weight label and weight unit, e.g. label
                    // "Weight" and unit "kg" give "Weight(kg)".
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
                        // The category Id is compared with enum values, so this relies on those
                        // enum values matching the stored category ids. This column is placed
                        // before netWeight because it sits in the earlier of the two
                        // NetWeightEnable blocks.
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
                    // Net weight uses the same weight unit as the gross weight column.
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
                    // The unit price needs both the category's price setting and the caller's
                    // displayPrice flag. Both are plain bools, so the non-short-circuit & gives
                    // the same result as &&.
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
                // These headers are fixed text rather than resource keys.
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
                // The amount column follows the same two conditions as the unit price but does not
                // depend on orderFieldDisplay, so it can appear without a unit price column when
                // orderFieldDisplay is off.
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



            // The warehouse arrival view appends unit price and quantity at the very end with
            // narrower 80px widths, regardless of orderFieldDisplay.
            if (productDisplayFieldType == ProductDisplayFieldType.WarehousearrivalOrderView)
            {
                //单价
                if (categoryPara.PriceEnable & displayPrice)
                {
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
            // Field names must match the row properties the table binds to; headers are only
            // display text.
            return tableOptions;
        }

        /// <summary>
        /// TableOptionsModel
        /// </summary>
        public async Task<IList<TableOptionsModel>> PrepareTableOptionsModelForWarehouseReturnedAsync(int productCategoryId,
            ProductDisplayFieldType productDisplayFieldType)
        {
            // Column list for the warehouse return table: product number, name, brand and
            // configured display fields, always ending with the unshipped quantity. It has no
            // contract batch, pallet, price or weight columns. productCategoryId must name an
            // existing category.
            var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);
            var categoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategoryId);
            var productDisplayFields = await _productDisplayFieldService.GetListAsync(productCategoryId, productDisplayFieldType);
            var tableOptions = new List<TableOptionsModel>();
            // Same header fallback as the main table: the shared resource text when the category
            // has no product number label.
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
            // Same mapping as the main table: attribute fields take the attribute key, and BOM
            // fields take the SystemName of the BOM's category.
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

            // Added unconditionally, so every return table shows the unshipped quantity as a
            // numeric column.
            tableOptions.Add(new TableOptionsModel()
            {
                Field = "unshippedQuantity",
                Header = "未发货数量",
                FieldType = "number",
                Width = "120px"
            });

            return tableOptions;
        }

        #endregion

        #endregion
    }
}
