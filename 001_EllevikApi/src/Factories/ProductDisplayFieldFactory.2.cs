/*
 * Turns paged lists of product-link rows (customer, supplier, order, production, purchase and
 * supplier-price entries) into grid-ready display models, and builds the page-detail layout for
 * the list add/edit page. Each list overload loads the category for model.ProductCategoryId and
 * picks that category's display fields for the requested ProductDisplayFieldType, filtered by a
 * visibility flag and sorted by DisplayOrder. It then walks model.ProductList, finds the matching
 * link row by ProductId, and passes product, row, type and fields to _modelHelper, which builds
 * one record that is appended to model.ProductPackages. Products without a matching row are
 * skipped, so the result can have fewer rows than ProductList. The passed-in model is filled in
 * place and returned. PreparePageDetailModel instead takes every active service-role field and
 * lets _siteDataHelper lay out the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation.Validators;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Core;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.PM;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Core.Domain.Suppliers;
using ProductCategoryAttribute = Ellevik.Core.Domain.Products.ProductCategoryAttribute;

namespace Ellevik.Api.Factories;
public partial class ProductDisplayFieldFactory : IProductDisplayFieldFactory
{
    #region 产品包装选项
    /// <summary>
    /// 组装客户产品包装选项
    /// </summary>
    /// <param name="model"></param>
    /// <param name="customerProductList"></param>
    /// <param name="productDisplayFieldType"></param>
    /// <returns></returns>
    public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(ProductDisplayFieldPagedListModel model, IPagedList<CustomerProduct> customerProductList, ProductDisplayFieldType productDisplayFieldType)
    {
        //1. 产品下面特定类型的，有数据显示的字段信息
        var c = await _productCategoryService.GetCategoryByIdAsync(model.ProductCategoryId);

        // Stays null unless the switch below matches one of its three cases. For any other display
        // type, null reaches the helper; the `!` further down only silences the compiler.
        IList<ProductDisplayField> prodocuDisplayFieldList = null;
        // A missing category stops the method with a general Exception that carries the requested
        // id, before any field or row work starts.
        if (c == null)
            throw new Exception(string.Format("不存在类型Id等于{0}的产品分类", model.ProductCategoryId));

        // Each case reads a different field collection on the category. Publish and order-select
        // fields keep those flagged IsHasValueForPublic, and the service grid keeps those flagged
        // IsHasValueForServiceRole. All are sorted ascending by DisplayOrder, which becomes the
        // column order of every record.
        switch (productDisplayFieldType)
        {
            case ProductDisplayFieldType.PublishDisplayField:
                prodocuDisplayFieldList = c.PublishDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();
                break;
            case ProductDisplayFieldType.OrderSelectField:
                prodocuDisplayFieldList = c.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();//不要选非必选，因为，某些字段需要在仓库查总成包时候搜索，但是仓库卖包装网站，没有这个数据
                break;
            case ProductDisplayFieldType.EditServiceManGrid:
                prodocuDisplayFieldList = c.EditServiceManGridDisplayFields.Where(p => p.IsHasValueForServiceRole).OrderBy(p => p.DisplayOrder).ToList();
                break;
        }

        var sl = _customerGroupService.GetAllProcessCustomerGroups();
        var cachedRootCg = new Dictionary<string, string>();

        //2. 组装表头表体，数据
        foreach (var product in model.ProductList)
        {
            //传入的参数，都是从供应商的线报价获取的
            CustomerProduct cp = customerProductList.FirstOrDefault(cp => cp.ProductId == product.Id);

            // A product with no customer row is dropped, not rendered empty. For example, 3
            // products with matches for only 2 give 2 records. When several rows share a
            // ProductId, FirstOrDefault uses only the first.
            if (cp == null) continue;

            // Records are awaited one at a time inside the loop, so ProductPackages keeps the
            // order of model.ProductList.
            ProductFieldRecord productModel = await _modelHelper!.PrepareProductFieldRecordForDisplay(product, cp, productDisplayFieldType, prodocuDisplayFieldList!);

            // ProductPackages must already exist on the model. Rows are appended, so anything
            // already in the list stays ahead of them.
            model.ProductPackages!.Add(productModel);
        }
        // Returns the same instance that was passed in, now filled.
        return model;
    }
    /// <summary>
    /// 组装供应商选项
    /// </summary>
    /// <param name="model"></param>
    /// <param name="supplierProductList"></param>
    /// <param name="productDisplayFieldType"></param>
    /// <returns></returns>
    public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(ProductDisplayFieldPagedListModel model, IPagedList<SupplierProduct> supplierProductList, ProductDisplayFieldType productDisplayFieldType)
    {
        //1. 产品下面特定类型的，有数据显示的字段信息
        var c = await _productCategoryService.GetCategoryByIdAsync(model.ProductCategoryId);

        // Same selection rules as the customer overload: null unless one of the three cases
        // matches.
        IList<ProductDisplayField>? prodocuDisplayFieldList = null;
        // Throws with the category id when the lookup returns nothing.
        if (c == null)
            throw new Exception(string.Format("不存在类型Id等于{0}的产品分类", model.ProductCategoryId));

        // Identical per-type selection to the customer overload: public flag for publish and
        // order-select, service-role flag for the service grid, both ordered by DisplayOrder.
        switch (productDisplayFieldType)
        {
            case ProductDisplayFieldType.PublishDisplayField:
                prodocuDisplayFieldList = c.PublishDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();
                break;
            case ProductDisplayFieldType.OrderSelectField:
                prodocuDisplayFieldList = c.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();//不要选非必选，因为，某些字段需要在仓库查总成包时候搜索，但是仓库卖包装网站，没有这个数据
                break;
            case ProductDisplayFieldType.EditServiceManGrid:
                prodocuDisplayFieldList = c.EditServiceManGridDisplayFields.Where(p => p.IsHasValueForServiceRole).OrderBy(p => p.DisplayOrder).ToList();
                break;
        }

        var sl = _customerGroupService.GetAllProcessCustomerGroups();
        var cachedRootCg = new Dictionary<string, string>();

        //2. 组装表头表体，数据
        foreach (var product in model.ProductList)
        {
            //传入的参数，都是从供应商的线报价获取的
            SupplierProduct cp = supplierProductList.FirstOrDefault(cp => cp.ProductId == product.Id);

            // Products without a supplier row are skipped; with duplicate ProductIds only the
            // first supplier row counts.
            if (cp == null) continue;

            // The same helper method is called with a SupplierProduct, so overload resolution on
            // the helper picks the supplier variant.
            ProductFieldRecord productModel = await _modelHelper!.PrepareProductFieldRecordForDisplay(product, cp, productDisplayFieldType, prodocuDisplayFieldList!);

            // Appended in ProductList order after any rows already present.
            model.ProductPackages!.Add(productModel);
        }
        return model;
    }
    /// <summary>
    /// 组装订单选项
    /// </summary>
    /// <param name="model"></param>
    /// <param name="orderProductList"></param>
    /// <param name="productDisplayFieldType"></param>
    /// <returns></returns>
    public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(ProductDisplayFieldPagedListModel model, IPagedList<OrderProduct> orderProductList, ProductDisplayFieldType productDisplayFieldType)
    {
        //1. 产品下面特定类型的，有数据显示的字段信息
        var c = await _productCategoryService.GetCategoryByIdAsync(model.ProductCategoryId);

        // Null unless the type is one of the three handled below.
        IList<ProductDisplayField>? prodocuDisplayFieldList = null;
        // Unknown category id ends the call with an exception before the list is touched.
        if (c == null)
            throw new Exception(string.Format("不存在类型Id等于{0}的产品分类", model.ProductCategoryId));

        // Same three-way choice of field collection and visibility flag as the other basic
        // overloads.
        switch (productDisplayFieldType)
        {
            case ProductDisplayFieldType.PublishDisplayField:
                prodocuDisplayFieldList = c.PublishDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();
                break;
            case ProductDisplayFieldType.OrderSelectField:
                prodocuDisplayFieldList = c.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();//不要选非必选，因为，某些字段需要在仓库查总成包时候搜索，但是仓库卖包装网站，没有这个数据
                break;
            case ProductDisplayFieldType.EditServiceManGrid:
                prodocuDisplayFieldList = c.EditServiceManGridDisplayFields.Where(p => p.IsHasValueForServiceRole).OrderBy(p => p.DisplayOrder).ToList();
                break;
        }

        var sl = _customerGroupService.GetAllProcessCustomerGroups();
        var cachedRootCg = new Dictionary<string, string>();

        //2. 组装表头表体，数据
        foreach (var product in model.ProductList)
        {
            //传入的参数，都是从供应商的线报价获取的
            OrderProduct cp = orderProductList.FirstOrDefault(cp => cp.ProductId == product.Id);

            // Order lines are matched one per product; products without an order line contribute
            // no record.
            if (cp == null) continue;

            // Delegates to the helper overload that takes an OrderProduct.
            ProductFieldRecord productModel = await _modelHelper!.PrepareProductFieldRecordForDisplay(product, cp, productDisplayFieldType, prodocuDisplayFieldList!);

            // Each record is appended, so the output follows ProductList order.
            model.ProductPackages!.Add(productModel);
        }
        return model;
    }

    /// <summary>
    /// 完善订单中的包装领用情况，
    /// 因该显示： 数量： 订单领用数量：入库数量、电池：电池领用：出库数量
    /// </summary>
    /// <param name="model"></param>
    /// <param name="orderProductList"></param>
    /// <param name="productDisplayFieldType"></param>
    /// <returns></returns>
    public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelForWarehouseReturnedAsync(ProductDisplayFieldPagedListModel model, IPagedList<OrderProduct> orderProductList, ProductDisplayFieldType productDisplayFieldType)
    {
        //1. 产品下面特定类型的，有数据显示的字段信息
        var c = await _productCategoryService.GetCategoryByIdAsync(model.ProductCategoryId);

        // Null unless one of the three handled types matches.
        IList<ProductDisplayField>? prodocuDisplayFieldList = null;
        // Fails with the category id when the category does not exist.
        if (c == null)
            throw new Exception(string.Format("不存在类型Id等于{0}的产品分类", model.ProductCategoryId));

        // Same field selection as the plain order overload.
        switch (productDisplayFieldType)
        {
            case ProductDisplayFieldType.PublishDisplayField:
                prodocuDisplayFieldList = c.PublishDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();
                break;
            case ProductDisplayFieldType.OrderSelectField:
                prodocuDisplayFieldList = c.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();//不要选非必选，因为，某些字段需要在仓库查总成包时候搜索，但是仓库卖包装网站，没有这个数据
                break;
            case ProductDisplayFieldType.EditServiceManGrid:
                prodocuDisplayFieldList = c.EditServiceManGridDisplayFields.Where(p => p.IsHasValueForServiceRole).OrderBy(p => p.DisplayOrder).ToList();
                break;
        }

        var sl = _customerGroupService.GetAllProcessCustomerGroups();
        var cachedRootCg = new Dictionary<string, string>();

        //2. 组装表头表体，数据
        foreach (var product in model.ProductList)
        {
            // Unlike the other overloads, this keeps every order line for the product, not just
            // the first, sorted ascending by Id. For example, lines with Ids 12 and 7 are passed
            // as [7, 12], so the mixed record sees them in that order.
            IList<OrderProduct> cp = orderProductList.Where(cp => cp.ProductId == product.Id).OrderBy(p => p.Id).ToList();

            // A product with no order lines at all is skipped; one line or more produces exactly
            // one record.
            if (cp.Count == 0)
                continue;

            // The mix variant receives the whole line list and the display type cast to its int
            // value.
            ProductFieldRecord productModel = await _modelHelper!.PrepareProductFieldRecordForDisplayWithMix(product, cp, (int)productDisplayFieldType, prodocuDisplayFieldList!);

            // One combined record per product is appended to ProductPackages.
            model.ProductPackages!.Add(productModel);
        }
        return model;
    }

    /// <summary>
    /// 组装生产产品选项
    /// </summary>
    /// <param name="model"></param>
    /// <param name="productionProductList"></param>
    /// <param name="productDisplayFieldType"></param>
    /// <returns></returns>
    public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(ProductDisplayFieldPagedListModel model, IPagedList<ProductionProduct> productionProductList, ProductDisplayFieldType productDisplayFieldType, bool pictureFormat = true, bool forExcel = false, bool merge = false)
    {
        //1. 产品下面特定类型的，有数据显示的字段信息
        var c = await _productCategoryService.GetCategoryByIdAsync(model.ProductCategoryId);

        // Starts null; the switch adds two production-plan Excel export types to the three common
        // ones.
        IList<ProductDisplayField>? prodocuDisplayFieldList = null;
        #region 列表选择下拉列表
        // Both export types (separate sheets and separate workbooks) read OrderSelectDisplayFields
        // with the public flag, so their columns match the order-select view.
        switch (productDisplayFieldType)
        {
            case ProductDisplayFieldType.PublishDisplayField:
                prodocuDisplayFieldList = c.PublishDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();
                break;
            case ProductDisplayFieldType.OrderSelectField:
                prodocuDisplayFieldList = c.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();//不要选非必选，因为，某些字段需要在仓库查总成包时候搜索，但是仓库卖包装网站，没有这个数据
                break;
            case ProductDisplayFieldType.EditServiceManGrid:
                prodocuDisplayFieldList = c.EditServiceManGridDisplayFields.Where(p => p.IsHasValueForServiceRole).OrderBy(p => p.DisplayOrder).ToList();
                break;
            case ProductDisplayFieldType.ProductionPlansExportToExcelMixPages:
                prodocuDisplayFieldList = c.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();
                break;
            case ProductDisplayFieldType.ProductionPlansExportToExcelMixWorkBooks:
                prodocuDisplayFieldList = c.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();//不要选非必选，因为，某些字段需要在仓库查总成包时候搜索，但是仓库卖包装网站，没有这个数据
                break;
        }
        #endregion
        // Field selection is finished before the loop, so every record gets the same ordered field
        // list.
        var sl = _customerGroupService.GetAllProcessCustomerGroups();
        var cachedRootCg = new Dictionary<string, string>();

        //2. 组装表头表体，数据
        foreach (var product in model.ProductList)
        {
            //传入的参数，都是从供应商的线报价获取的
            ProductionProduct cp = productionProductList.FirstOrDefault(cp => cp.ProductId == product.Id);

            // Production entries are matched one per product by ProductId; unmatched products are
            // skipped.
            if (cp == null) continue;

            // forExcel and merge go straight to the helper, which shapes the record for export or
            // merged output.
            ProductFieldRecord productModel = await _modelHelper!.PrepareProductFieldRecordForDisplay(product, cp, productDisplayFieldType, prodocuDisplayFieldList!, forExcel, merge);

            // Records are appended in ProductList order.
            model.ProductPackages!.Add(productModel);
        }
        return model;
    }

    /// <summary>
    /// 组装采购
    /// </summary>
    /// <param name="model"></param>
    /// <param name="purchaseProductList"></param>
    /// <param name="productDisplayFieldType"></param>
    /// <returns></returns>
    public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(ProductDisplayFieldPagedListModel model, IPagedList<PurchaseProduct> purchaseProductList, ProductDisplayFieldType productDisplayFieldType, bool pictureFormat = true, bool forExcel = false, bool merge = false)
    {
        //1. 产品下面特定类型的，有数据显示的字段信息
        var c = await _productCategoryService.GetCategoryByIdAsync(model.ProductCategoryId);

        // Starts null and is set only for the five display types handled below.
        IList<ProductDisplayField>? prodocuDisplayFieldList = null;
        #region 列表选择下拉列表
        // Same five-case choice as the production overload; both export types use the order-select
        // fields filtered by the public flag.
        switch (productDisplayFieldType)
        {
            case ProductDisplayFieldType.PublishDisplayField:
                prodocuDisplayFieldList = c.PublishDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();
                break;
            case ProductDisplayFieldType.OrderSelectField:
                prodocuDisplayFieldList = c.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();//不要选非必选，因为，某些字段需要在仓库查总成包时候搜索，但是仓库卖包装网站，没有这个数据
                break;
            case ProductDisplayFieldType.EditServiceManGrid:
                prodocuDisplayFieldList = c.EditServiceManGridDisplayFields.Where(p => p.IsHasValueForServiceRole).OrderBy(p => p.DisplayOrder).ToList();
                break;
            case ProductDisplayFieldType.ProductionPlansExportToExcelMixPages:
                prodocuDisplayFieldList = c.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();
                break;
            case ProductDisplayFieldType.ProductionPlansExportToExcelMixWorkBooks:
                prodocuDisplayFieldList = c.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();//不要选非必选，因为，某些字段需要在仓库查总成包时候搜索，但是仓库卖包装网站，没有这个数据
                break;
        }
        #endregion
        // The field list is fixed at this point and shared by every purchase record built below.
        var sl = _customerGroupService.GetAllProcessCustomerGroups();
        var cachedRootCg = new Dictionary<string, string>();

        //2. 组装表头表体，数据
        foreach (var product in model.ProductList)
        {
            //传入的参数，都是从供应商的采购价格获取的
            PurchaseProduct pp = purchaseProductList.FirstOrDefault(pp => pp.ProductId == product.Id);

            // Products without a purchase entry are skipped; when a product has several entries
            // only the first is used.
            if (pp == null) continue;

            // Uses the helper overload for PurchaseProduct and passes on the export flags forExcel
            // and merge.
            ProductFieldRecord productModel = await _modelHelper.PrepareProductFieldRecordForDisplay(product, pp, productDisplayFieldType, prodocuDisplayFieldList, forExcel, merge);

            // Appends in ProductList order to the model's existing list.
            model.ProductPackages.Add(productModel);
        }
        // Returns the same model instance, now filled.
        return model;
    }

    /// <summary>
    /// 供应商采购价格
    /// </summary>
    /// <param name="model"></param>
    /// <param name="supplierProductPriceList"></param>
    /// <param name="productDisplayFieldType"></param>
    /// <param name="pictureFormat"></param>
    /// <param name="forExcel"></param>
    /// <param name="merge"></param>
    /// <returns></returns>
    public async Task<SupplierProductPricePagedListModel> PrepareProductDisplayFieldPagedListModelAsync(SupplierProductPricePagedListModel model, IPagedList<SupplierProductPrice> supplierProductPriceList, ProductDisplayFieldType productDisplayFieldType, bool pictureFormat = true, bool forExcel = false, bool merge = false)
    {
        //1. 产品下面特定类型的，有数据显示的字段信息
        var productCategory = await _productCategoryService.GetCategoryByIdAsync(model.ProductCategoryId);

        // Only the two product-list export types select fields here; any other type leaves this
        // null for the helper.
        IList<ProductDisplayField> prodocuDisplayFieldList = null;
        #region 列表选择下拉列表
        // The two export cases differ only in output layout (sheets versus workbooks) and share
        // the same public-flagged order-select fields.
        switch (productDisplayFieldType)
        {
            case ProductDisplayFieldType.ProductListExportToExcelMixPages:
                prodocuDisplayFieldList = productCategory.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();
                break;
            case ProductDisplayFieldType.ProductListExportToExcelMixWorkBooks:
                prodocuDisplayFieldList = productCategory.OrderSelectDisplayFields.Where(p => p.IsHasValueForPublic).OrderBy(p => p.DisplayOrder).ToList();//不要选非必选，因为，某些字段需要在仓库查总成包时候搜索，但是仓库卖包装网站，没有这个数据
                break;
        }
        #endregion
        //2. 组装表头表体，数据
        foreach (var product in model.ProductList)
        {
            //传入的参数，都是从供应商的采购价格获取的
            SupplierProductPrice spp = supplierProductPriceList.FirstOrDefault(spp => spp.ProductId == product.Id);

            // Only the first price row per product is used, and products without a price row
            // produce no record.
            if (spp == null) continue;

            // Builds a PurchaseFieldRecord rather than a ProductFieldRecord, using the
            // purchase-specific helper.
            PurchaseFieldRecord productModel = await _modelHelper.PreparePurchaseProductFieldRecordForDisplay(product, spp, productDisplayFieldType, prodocuDisplayFieldList, forExcel, merge);

            // The `as` cast yields null instead of throwing if the record is not a
            // ProductFieldRecord at runtime, so such a record would be stored as a null entry.
            model.ProductPackages.Add(productModel as ProductFieldRecord);
        }
        // Returns the supplier-price model that was passed in, with its ProductPackages filled.
        return model;
    }

    #endregion

    #region 列表新增与编辑页 选择框和必填项信息从数据库读取
    /// <summary>
    /// 公共产品（新产品及全面产品比对）选项
    /// </summary>
    /// <param name="productDisplayFieldType"></param>
    /// <returns></returns>
    public async Task<List<PageDetailModel>> PreparePageDetailModel(ProductDisplayFieldType productDisplayFieldType, int productId)
    {
        #region 查询当前用户信息
        Language CurrentLanguage = await _workContext.GetWorkingLanguageAsync();
        #endregion

        Product product = null;
        // With productId zero or negative, no product is loaded, and the page model is built with
        // a null product.
        if (productId > 0)
        {
            product = await _productService.GetProductByIdAsync(productId);
        }
        // Filled from cached site data further down.
        ProductCategoryParaModel productCategory = null;
        //2. 组装表头表体，数据
        var prodocuDisplayFieldList = await _productCategoryService.GetAllProductDisplayFieldAsync();

        //所有的提供给业务员显示的字段信息 有效有顺序
        prodocuDisplayFieldList = prodocuDisplayFieldList.Where(f => f.IsActive && f.IsHasValueForServiceRole == true).OrderBy(f => f.DisplayOrder).ToList();

        List<ProductFieldRecord> productFieldRecordList = new List<ProductFieldRecord>();

        // Replaced entirely by the helper result before returning.
        List<PageDetailModel> pageDetailModelList = new List<PageDetailModel>();
        //3. 先查询 Pagedetail是否有数据，如果有则无需从字段里生成表格其他有必要的信息，如果没有，则需要生成

        #region 改从缓存读取//1.查配件Bom表数据
        //6. 查询配件Bom
        if (productCategory == null)
        {
            // productCategory is still null here, so this branch always runs. It loads the menu
            // site data and takes the category whose Id is 2, and FirstOrDefault gives null if
            // none matches.
            productCategory = await _siteDataHelper.PrepareMenuSiteData();
            // Reuses the same variable: the site-data model is swapped for the single matching
            // category entry.
            productCategory = productCategory.ProductCategoryParaModels.Where(p => p.Id == 2).FirstOrDefault();

        }
        #endregion

        #region 在PageDetailModel生成表格的核心处理方式

        #region 拖拽表格规定方式 ag-grid
        // The helper builds the page-detail (grid column) models from the active service-role
        // fields in DisplayOrder, the chosen category and the optional product.
        pageDetailModelList = await _siteDataHelper.PreparePageModelAsync(prodocuDisplayFieldList, productCategory, product);

        #endregion

        #endregion

        // The list comes straight from the helper and is not filtered or sorted further here.
        return pageDetailModelList;
    }

    #endregion
}
