/*
 * Declares builders for product table column options and paged display models, and every member
 * takes a ProductDisplayFieldType. PrepareProductDisplayFieldPagedListModelAsync is overloaded on
 * the element type of its paged list: Product, CustomerProduct, OrderProduct, ProductionProduct,
 * PurchaseProduct or SupplierProductPrice. The compiler therefore picks the overload from the
 * static type of the list argument. Warehouse-returned order products have their own methods for
 * both the column headers and the rows.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Core;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.PM;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Core.Domain.Suppliers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories;

public interface IProductDisplayFieldFactory
{
    /// <summary>
    /// 准备产品分类列表头模型
    /// </summary>
    /// <returns></returns>
    Task<IList<TableOptionsModel>>
        PrepareTableOptionsModelAsync(int productCategoryId, ProductDisplayFieldType productDisplayFieldType,
            bool orderFieldDisplay = false, bool displayPrice = false, bool displayContractBatch = false,
            bool displaWeight = false, bool displaShippedQuantity = false, bool displaUnshippedQuantity = false);


    /// <summary>
    /// 准备产品列表头模型
    /// </summary>
    /// <param name="productCategoryId"></param>
    /// <param name="productDisplayFieldType"></param>
    /// <returns></returns>
    Task<IList<TableOptionsModel>>
        PrepareTableOptionsModelForWarehouseReturnedAsync(int productCategoryId,
            ProductDisplayFieldType productDisplayFieldType);

    /// <summary>
    /// 准备产品分页列表
    /// </summary>
    /// <param name="model"></param>
    /// <param name="productList"></param>
    /// <param name="productDisplayFieldType"></param>
    /// <returns></returns>
    Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(
        ProductDisplayFieldPagedListModel model, IPagedList<Product> productList,
        ProductDisplayFieldType productDisplayFieldType);

    /// <summary>
    /// Has the same parameter shape as the Product overload. A literal null list argument would
    /// match several overloads and needs a cast to compile.
    /// </summary>
    Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(
        ProductDisplayFieldPagedListModel model, IPagedList<CustomerProduct> customerProductList,
        ProductDisplayFieldType productDisplayFieldType);

    /// <summary>
    /// Builds order product rows for the regular display; the warehouse-returned variant below has
    /// identical parameter types.
    /// </summary>
    Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(
        ProductDisplayFieldPagedListModel model, IPagedList<OrderProduct> orderProductList,
        ProductDisplayFieldType productDisplayFieldType);

    /// <summary>
    /// Needs its own name because its parameters match the OrderProduct overload exactly, and C#
    /// cannot tell overloads apart by name of intent or by return type.
    /// </summary>
    Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelForWarehouseReturnedAsync(
        ProductDisplayFieldPagedListModel model, IPagedList<OrderProduct> orderProductList,
        ProductDisplayFieldType productDisplayFieldType);

    /// <summary>
    /// The three trailing flags are optional. A positional fourth bool means pictureFormat here,
    /// while the PurchaseProduct overload reads the same position as isFormQuery.
    /// </summary>
    Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(
        ProductDisplayFieldPagedListModel model, IPagedList<ProductionProduct> productionProductList,
        ProductDisplayFieldType productDisplayFieldType, bool pictureFormat = true,
        bool forExcel = false, bool merge = false);


    /// <summary>
    /// isFormQuery defaults to true, and forExcel and merge default to false, matching by position
    /// the defaults of the ProductionProduct overload.
    /// </summary>
    Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(
        ProductDisplayFieldPagedListModel model, IPagedList<PurchaseProduct> purchaseProductList,
        ProductDisplayFieldType productDisplayFieldType, bool isFormQuery = true, bool forExcel = false,
        bool merge = false);


    /// <summary>
    /// Shares the method name but returns SupplierProductPricePagedListModel, so supplier price
    /// callers get a different model type.
    /// </summary>
    Task<SupplierProductPricePagedListModel> PrepareProductDisplayFieldPagedListModelAsync(
        SupplierProductPricePagedListModel model, IPagedList<SupplierProductPrice> supplierProductPriceList,
        ProductDisplayFieldType productDisplayFieldType,
        bool pictureFormat = true, bool forExcel = false,
        bool merge = false);

    /// <summary>
    /// 准备产品卡页模型
    /// </summary>
    /// <param name="productDisplayFieldType"></param>
    /// <param name="productId"></param>
    /// <returns></returns>
    Task<List<PageDetailModel>> PreparePageDetailModel(ProductDisplayFieldType productDisplayFieldType,
        int productId);
}
