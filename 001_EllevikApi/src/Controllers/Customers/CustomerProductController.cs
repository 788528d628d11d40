/*
 * Serves a customer's product library over HTTP. It builds the form model for one customer
 * product, and it creates, edits and copies products and links them to a customer. It also lists
 * the customer's linked products and the catalog products that can be picked, and it returns BOM
 * choices. Each action resolves a customer, category or product from a guid or id through the
 * injected services. It then either builds a model with the model factories and returns it as
 * JSON, or changes entity state and saves it. Link status drives the audit flow: Put sets a link
 * to OnEditing, Approval turns OnEditing into OnAudit, and the audit actions set Approved, Refused
 * or OnEditing again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Factories;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Api.Models.Customers;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Services.Customers;
using Ellevik.Services.Products;
using Ellevik.Services.Brands;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Rendering;
using Ellevik.Api.Factories.Products;
using Newtonsoft.Json;
using Ellevik.Api.Factories.Brands;
using Ellevik.Api.Models.Products;

namespace Ellevik.Api.Controllers.Customers;

/// <summary>
/// All actions sit under api/customers/customerproduct. The base controller supplies Success,
/// Error, ErrorAsync, Json and the CurrentUserinfo that Approval reads.
/// </summary>
[Route("api/customers/customerproduct")]
public class CustomerProductController : BaseAuthorizeController
{
    /// <summary>
    /// These services and model factories come from constructor injection. They are assigned once
    /// in the constructor and not reassigned anywhere in this class.
    /// </summary>
    private IProductCategoryService _productCategoryService;
    private ICustomerService _customerService;
    private ICustomerBrandService _customerBrandService;
    private ICustomerProductService _customerProductService;
    private IProductCategoryBomService _categoryBomService;
    private IProductService _productService;
    private IBrandService _brandService;
    private IProductCategoryModelFactory _productCategoryModelFactory;
    private IProductModelFactory _productModelFactory;
    private IProductDisplayFieldFactory _productDisplayFieldFactory;
    private IWorkflowApprovalFactory _workflowApprovalFactory;
    private IBrandModelFactory _brandModelFactory;
    private IProductBomFactory _productBomFactory;

    public CustomerProductController(IProductCategoryService productCategoryService,
        ICustomerService customerService,
        ICustomerBrandService customerBrandService,
        ICustomerProductService customerProductService,
        IProductCategoryBomService categoryBomService,
        IProductService productService, IBrandService brandService,
        IProductCategoryModelFactory productCategoryModelFactory,
        IProductModelFactory productModelFactory,
        IProductDisplayFieldFactory productDisplayFieldFactory,
        IWorkflowApprovalFactory workflowApprovalFactory,
        IBrandModelFactory brandModelFactory,
        IProductBomFactory productBomFactory)
    {
        _productCategoryService = productCategoryService;
        _customerService = customerService;
        _customerBrandService = customerBrandService;
        _customerProductService = customerProductService;
        _categoryBomService = categoryBomService;
        _productService = productService;
        _brandService = brandService;
        _productCategoryModelFactory = productCategoryModelFactory;
        _productModelFactory = productModelFactory;
        _productDisplayFieldFactory = productDisplayFieldFactory;
        _workflowApprovalFactory = workflowApprovalFactory;
        _brandModelFactory = brandModelFactory;
        _productBomFactory = productBomFactory;
    }

    /// <summary>
    /// Builds the form model for creating or editing one customer product. The category is resolved
    /// in a fixed order: a found BOM entry's category replaces the productCategoryId argument, and
    /// an existing customer product's category replaces both. Example: productCategoryBomId points
    /// at a BOM entry of category 3, productCategoryId is 2 and no customer product is found, so
    /// the model gets category 3.
    /// </summary>
    [HttpGet("Get")]
    public async Task<IActionResult> Get(int customerProductId,string customerGid, int productCategoryId = 0,int brandId=0, int productCategoryBomId = 0, string masterProductGuid = "",bool popupWindow = false)
    {
        var productCategoryBom = await _categoryBomService.GetEntityByIdAsync(productCategoryBomId);

        // When no BOM entry is found, the productCategoryId argument is kept and
        // ProductCategoryBomId in the model becomes 0.
        if (productCategoryBom != null)
        {
            productCategoryId = productCategoryBom.ProductCategoryId;
        }

        var customerProduct = await _customerProductService.GetEntityByIdAsync(customerProductId);

        // A new link has no product to take a category from, so the category must come from the
        // argument or the BOM entry. Otherwise the request is rejected as BadRequest.
        if (customerProduct == null && productCategoryId == 0)
        {
            return Error(ResponseCode.BadRequest,"请先选择商品分类");
        }

        // For an existing customer product, the category always comes from its product, so any
        // category passed in is overwritten.
        if (customerProduct != null)
        {
            var product = await _productService.GetEntityByIdAsync(customerProduct.ProductId);
            productCategoryId = product.ProductCategoryId;
        }
        
        var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());

        if (customer == null)
        {
            return Error(ResponseCode.NotFound, "对象不存在");
        }
        
        var category = await _productCategoryService.GetEntityByIdAsync(productCategoryId);

        // A master product is required only when the form opens as a popup. Otherwise a missing
        // one is allowed, and the guid string goes into the model unchanged.
        var masterProduct = await _productService.GetProductByGuidAsync(masterProductGuid.ToGuid());
        if (masterProduct==null&&popupWindow)
        {
            return Error(ResponseCode.NotFound, "请选择电池信息");
        }
        
        var model = new CustomerProductModel(){
            Id = customerProduct == null ? 0 : customerProduct.Id,
            CustomerGid = customerGid,
            CustomerName = customer.CustomerName,
            ProductCategoryId = productCategoryId,
            ProductCategoryBomId = productCategoryBom == null ? 0 : productCategoryBom.Id,
            AutoProductNoEnabled = category.AutoProductNoEnabled,
            BrandId=brandId,
            MasterProductGuid = masterProductGuid
        };
        
        // Popup forms get the BOM attribute HTML for the resolved category. Every occurrence of
        // "ctrl" in that HTML is replaced, so a binding written as ctrl.Name becomes $ctrl.Name.
        if (popupWindow)
        {
            model.ProductAttributeHtml = await _productBomFactory.PrepareProductBomHtmlForFormAsync(productCategoryId);
            model.ProductAttributeHtml = model.ProductAttributeHtml.Replace("ctrl", "$ctrl");
        }

        
        return Json(model);
    }

    /// <summary>
    /// Creates a product through the model factory and, when the body carries a customer guid, adds
    /// it to that customer's library.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> Post([FromBody] ProductModel model)
    {
        var productCategory = await _productCategoryService.GetProductCategoryByGidAsync(model.ProductCategoryGid.ToGuid());
        
        // The name is required only when the category parameters enable the product-name field. A
        // name made only of whitespace counts as missing.
        if (model.CategoryParas.ProductNameEnable && string.IsNullOrWhiteSpace(model.ProductName))
        {
            return await ErrorAsync(ResponseCode.NotFound, "products.product.fields.ProductName");
        }
        
        // The client-supplied product number is discarded before the factory builds the product in
        // Create mode.
        model.ProductNo = "";
        model = await _productModelFactory.PostProductModelAsync(model, SubmitMethod.Create, true);

        // The created product is reloaded by the Gid the factory wrote into the returned model. It
        // is then flagged with UpdateFieldRecord and saved a second time.
        var product = await _productService.GetProductByGuidAsync(model.Gid.ToGuid());
        product.UpdateFieldRecord = true;
        await _productService.UpdateAsync(product);
        
        // Without a customer guid the product is still created, but it is linked to no customer.
        if (!string.IsNullOrEmpty(model.CustomerGid))
        {
            await _customerProductService.AddCustomerProduct(model.CustomerGid.ToGuid(), model.Gid.ToGuid());
        }
        
        return Success(new {model.Gid});
    }

    /// <summary>
    /// Edits the product named by the route gid. If the body's customer has a link to that product,
    /// the link is put back into OnEditing, the state that Approval later submits.
    /// </summary>
    [HttpPut("{gid}")]
    public async Task<IActionResult> Put(string gid, [FromBody] ProductModel model)
    {
        if (model.CategoryParas.ProductNameEnable && string.IsNullOrWhiteSpace(model.ProductName))
        {
            return await ErrorAsync(ResponseCode.NotFound, "products.product.fields.ProductName");
        }

        var product = await _productService.GetProductByGuidAsync(gid.ToGuid());
        
        if (product == null)
        {
            return await ErrorAsync(ResponseCode.NotFound, "products.Product.Name");
        }
        
        var brand = await _brandService.GetEntityByIdAsync(product.BrandId);

        // Audited products of an in-house brand cannot be edited. Audited products of other
        // brands, or of a brand that is not found, can still be changed.
        if (brand != null &&brand.InHouseBrand && product.Audited)
        {
            return await ErrorAsync(ResponseCode.InternalServerError, $"不能修改已审核的自主品牌商品信息");
        }
        
        // The route gid replaces any Gid in the body. It is written in the 32-digit "N" format,
        // without hyphens.
        model.Gid = product.Gid.ToString("N");
        model = await _productModelFactory.PostProductModelAsync(model, SubmitMethod.Edit, true);
        
        // The customer is taken from the body, not the route. If that customer is unknown, or has
        // no link to this product, the edit still succeeds and no status changes. Find returns
        // only the first matching link.
        var customer = await _customerService.GetCustomerByGuidAsync(model.CustomerGid.ToGuid());
        var customerProduct = customer == null ? null : (await _customerProductService.GetListByCustomerIdAsync(customer.Id)).ToList().Find(cp => cp.ProductId == product.Id);
        
        if (customerProduct != null)
        {
            customerProduct.CustomerProductStatus = CustomerProductStatus.OnEditing;
            await _customerProductService.UpdateAsync(customerProduct);
        }

        return Success(new {model.Gid});
    }

    /// <summary>
    /// Copies a product by creating a new one from the posted model. The copy is rejected when the
    /// selected brand equals the source product's brand.
    /// </summary>
    [HttpPost("copy")]
    public async Task<IActionResult> Copy([FromBody] ProductModel model)
    {
        var productCategory =
            await _productCategoryService.GetProductCategoryByGidAsync(model.ProductCategoryGid.ToGuid());

        if (model.CategoryParas.ProductNameEnable && string.IsNullOrWhiteSpace(model.ProductName))
        {
            return await ErrorAsync(ResponseCode.NotFound, "");
        }

        // No selected brand, or one whose Value is null, gives brandId 0. A Value of "7" gives 7,
        // and non-numeric text makes int.Parse throw.
        var brandId = model.SelectedBrand == null ? 0 : int.Parse(model.SelectedBrand?.Value ?? "0");
        var product = await _productService.GetProductByGuidAsync(model.Gid.ToGuid());
        // When the source product is not found by the body's Gid, the brand check is skipped and
        // the copy still proceeds.
        if (product != null && product.BrandId == brandId)
        {
            return await ErrorAsync(ResponseCode.InternalServerError, "请选择需要复制的品牌");
        }
        
        // As in Post, the number is cleared and Create mode is used. The factory therefore
        // produces a new product whose Gid is read back on the next line, not an edit of the
        // source.
        model.ProductNo = "";
        model = await _productModelFactory.PostProductModelAsync(model, SubmitMethod.Create, true);
        
        var productNew = await _productService.GetProductByGuidAsync(model.Gid.ToGuid());
        productNew.UpdateFieldRecord = true;
        await _productService.UpdateAsync(productNew);
        
        if (!string.IsNullOrEmpty(model.CustomerGid))
        {
            await _customerProductService.AddCustomerProduct(model.CustomerGid.ToGuid(), model.Gid.ToGuid());
        }
        
        return Success(new {model.Gid});
    }
    
    /// <summary>
    /// Links an existing product to a customer. Whenever the service returns false, the response is
    /// NotFound with a single message.
    /// </summary>
    [HttpGet("addProduct")]
    public async Task<IActionResult> AddProduct(string customerGid, string productGid)
    {
        var res = await _customerProductService.AddCustomerProduct(customerGid.ToGuid(), productGid.ToGuid());

        if (!res)
        {
            return Error(ResponseCode.NotFound, "客户商品库添加失败，商品信息不存在或已重复添加");
        }

        return Success();
    }
    
    /// <summary>
    /// Deletes a link only when it belongs to the given customer. The id is searched within that
    /// customer's list, so an id from another customer's library returns NotFound.
    /// </summary>
    [HttpDelete("{id}")]
    public async Task<IActionResult> Delete(int id, string customerGid)
    {
        var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());

        if (customer == null)
        {
            return await ErrorAsync(ResponseCode.NotFound, "");
        }
        
        var customerProduct = (await _customerProductService.GetListByCustomerIdAsync(customer.Id)).ToList().Find(cp => cp.Id == id);
        
        if (customerProduct == null)
        {
            return await ErrorAsync(ResponseCode.NotFound, "");
        }
        
        await _customerProductService.DeleteAsync(customerProduct);
        
        return Success();
    }

    /// <summary>
    /// Returns the setup for the customer product list page: column headers for the category's
    /// CustomerProduct display fields, the customer's brand options and the category list.
    /// </summary>
    [HttpGet("listpre")]
    public async Task<IActionResult> GetListPre(string customerGid, string s = "")
    {
        var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());

        if (customer == null)
        {
            return Error(ResponseCode.NotFound, "对象不存在");
        }
        
        // An empty category name falls back to the "carbattery" system name. GetList and
        // GetSelectList apply the same default.
        if (string.IsNullOrEmpty(s))
        {
            s = "carbattery";
        }
        
        var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
        
        var headerData = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(productCategory.Id,
            ProductDisplayFieldType.CustomerProduct, false, false, false, false, false, false);
        
        var brandList =await _brandModelFactory.PrepareBrandSelectListItemAsync(customer.Id);
        
        var productCategoryList = await _productCategoryModelFactory.PrepareProductCategoryListAsync(true);
        
        
        // The property names of this anonymous object are the JSON keys the client reads.
        // selectedPCategoryId is always 0, and the category name is re-read by id after the lookup
        // by system name.
        var model = new
        {
            currentCategoryName = (await _productCategoryService.GetEntityByIdAsync(productCategory.Id)).Name,
            selectedPCategoryId = 0,
            brandlist = brandList,
            currentCategorySystemName = productCategory.SystemName,
            selectPct = productCategoryList,
            theadData = headerData
        };
        
        return Json(model);
    }
    
    /// <summary>
    /// Pages the customer's own linked products in one category, filtered by brand, status and
    /// search text. When brandId is not given it stays null and is passed to the service as null.
    /// </summary>
    [HttpGet("list")]
    public async Task<IActionResult> GetList(string customerGid, string s = "",int? brandId=null,int customerProductStatusId = 0, string searchText = "", int page = 1,int pageSize = 0)
    {
        var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());

        if (customer == null)
        {
            return Error(ResponseCode.NotFound, "对象不存在");
        }
        
        if (string.IsNullOrEmpty(s))
        {
            s = "carbattery";
        }
        
        var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
        
        // The model is created before the query because the service takes the model's PageIndex
        // and PageSize, not the raw page arguments. The factory then fills the same model with the
        // rows.
        var model = new ProductDisplayFieldPagedListModel()
        {
            Page = page,
            PageSize = pageSize,
            ProductCategoryId = productCategory.Id
        };
        
        var list = await _customerProductService.GetPagedListAsync(customer.Id, productCategory.Id, brandId, customerProductStatusId,
            1, searchText, model.PageIndex, model.PageSize);

        model = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(model, list, ProductDisplayFieldType.CustomerProduct);
        
        return Json(model);
    }
    
    /// <summary>
    /// Pages catalog products rather than the customer's links, for picking products to add. They
    /// are limited to one brand if given, or else to the customer's brands.
    /// </summary>
    [HttpGet("selectlist")]
    public async Task<IActionResult> GetSelectList(string customerGid, string s = "",int? brandId=null,int customerProductStatusId = 0, string searchText = "", int page = 1,int pageSize = 0)
    {
        var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());

        if (customer == null)
        {
            return Error(ResponseCode.NotFound, "对象不存在");
        }
        
        if (string.IsNullOrEmpty(s))
        {
            s = "carbattery";
        }
        
        var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
        
        // Unlike GetList, CustomerId is set on the model here before the factory prepares the
        // rows.
        var model = new ProductDisplayFieldPagedListModel()
        {
            Page = page,
            PageSize = pageSize,
            ProductCategoryId = productCategory.Id,
            CustomerId = customer.Id
        };
        
        var customerBrandList = await _customerBrandService.GetListAsync(customer.Id);

        // An explicit brandId limits the query to that single brand, and without one the
        // customer's brand ids are used. Example: with brands 4 and 9 linked, brandId null gives
        // [4, 9] and brandId 2 gives [2]. A customer with no brands gives an empty array.
        var customerBrandIds = !brandId.HasValue
            ? (customerBrandList.Count == 0 ? Array.Empty<int>() : customerBrandList.Select(cb => cb.BrandId).ToArray())
            : new[] { brandId.Value };
        
        var list = await _productService.GetPagedListAsync3(productCategory.Id, customerBrandIds, searchText, "", false, model.PageIndex, model.PageSize);

        model = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(model, list, ProductDisplayFieldType.CustomerProduct);
        
        return Json(model);
    }

    /// <summary>
    /// Submits the customer's edited products for audit as one workflow, then moves every OnEditing
    /// link to OnAudit.
    /// </summary>
    [HttpGet("Approval")]
    public async Task<IActionResult> Approval(string customerGid)
    {
        var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());

        if (customer == null)
        {
            return Error(ResponseCode.NotFound, "对象不存在");
        }

        var customerProductList = (await _customerProductService.GetListByCustomerIdAsync(customer.Id)).ToList();

        // At least one OnEditing link is needed. Links that are only OnAudit, Approved or Refused
        // do not allow a submission.
        if (customerProductList.FindAll(m => m.CustomerProductStatusId == (int)CustomerProductStatus.OnEditing).Count() == 0)
        {
            return Error(ResponseCode.InternalServerError, $"请先添加商品信息");
        }
        
        var workflowTypeId = (int)WorkflowType.Audit;
        // The memo carries the customer's name. The goto URL leads to the customer's product list,
        // keyed by the customer guid in "N" format.
        var memo = customer.CustomerName + "的商品信息提交审批。";
        var gotoUrl = $"customer/product/list?customerguid={customer.Gid:N}" ;
        // The workflow starts before any status changes, so if this call throws, every link stays
        // OnEditing.
        await _workflowApprovalFactory.ApprovalWorkflowAsync(CurrentUserinfo.Id, workflowTypeId, "", memo, customer.Id, gotoUrl, "");
        foreach (var cp in customerProductList)
        {
            if (cp.CustomerProductStatus==CustomerProductStatus.OnEditing)
            {
                cp.CustomerProductStatus=CustomerProductStatus.OnAudit;
            }
        }
        // The whole list, changed and unchanged links alike, is saved in one call.
        await _customerProductService.UpdateAsync(customerProductList);

        return Success();
    }
    
    /// <summary>
    /// jsonData maps customer product ids, written as strings, to a selected flag, for example
    /// {"12":true,"15":false}. Selected ids become Approved. Afterwards, every link of this
    /// customer still in OnAudit returns to OnEditing, so in the example link 15 goes back to
    /// editing if it was under audit.
    /// </summary>
    [HttpGet("BatchAuditPass")]
    public async Task<IActionResult> BatchAuditPass(string customerGid,string jsonData)
    {
        var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());

        if (customer == null)
        {
            return Error(ResponseCode.NotFound, "对象不存在");
        }
        
        Dictionary<string,bool> idlist=JsonConvert.DeserializeObject<Dictionary<string,bool>>(jsonData);
        
        // An empty map is rejected, but a map holding only false values passes this check. It then
        // approves nothing and only resets the OnAudit links.
        if(idlist.Count==0){
            return Error(ResponseCode.BadRequest,"请选择需要审批的信息");
            }

        foreach (var pair in idlist)
        {
            //true表示选中的行，false是未选中的行
            if (pair.Value)
            {
                // Keys are parsed as integers and each link is loaded and saved separately, one at
                // a time.
                var customerProduct = await _customerProductService.GetEntityByIdAsync(int.Parse(pair.Key));
                customerProduct.CustomerProductStatus = CustomerProductStatus.Approved;
                await _customerProductService.UpdateAsync(customerProduct);
            }
            
        }

        // The list is read again after the approvals, so links approved above are no longer
        // OnAudit and are not reset.
        var customerProductList = (await _customerProductService.GetListByCustomerIdAsync(customer.Id)).ToList();
        foreach (var cp in customerProductList.FindAll(m=>m.CustomerProductStatusId==(int)CustomerProductStatus.OnAudit))
        {
            cp.CustomerProductStatus=CustomerProductStatus.OnEditing;
            await _customerProductService.UpdateAsync(cp);
        }

        return Success();
    }
    
    /// <summary>
    /// Approves a single link by its id. No customer or workflow is consulted.
    /// </summary>
    [HttpGet("AuditPass")]
    public async Task<IActionResult> AuditPass(int customerProductId)
    {
        var customerProduct = await _customerProductService.GetEntityByIdAsync(customerProductId);
        customerProduct.CustomerProductStatus = CustomerProductStatus.Approved;
        await _customerProductService.UpdateAsync(customerProduct);
        
        return Success();
    }
    
    /// <summary>
    /// Sets a single link to Refused by its id, with no customer or workflow lookup.
    /// </summary>
    [HttpGet("AuditCancel")]
    public async Task<IActionResult> AuditCancel(int customerProductId)
    {
        var customerProduct = await _customerProductService.GetEntityByIdAsync(customerProductId);
        customerProduct.CustomerProductStatus = CustomerProductStatus.Refused;
        await _customerProductService.UpdateAsync(customerProduct);
        
        return Success();
    }
    
    /// <summary>
    /// 获取物料清单
    /// </summary>
    /// <param name="productCategoryBomId"></param>
    /// <param name="brandId"></param>
    /// <param name="page"></param>
    /// <param name="searchText"></param>
    /// <param name="searchText1"></param>
    /// <param name="searchText2"></param>
    /// <param name="searchText3"></param>
    /// <returns></returns>
    [HttpGet("GetBom")]
    public async Task<IActionResult> GetBom(int productCategoryBomId, int? brandId = 0,int page = 1, string searchText = "",string searchText1="",string searchText2="",string searchText3="")
    {

        var categoryBom = await _categoryBomService.GetEntityByIdAsync(productCategoryBomId);
        if (categoryBom == null)
        {
            return Error(ResponseCode.NotFound, "对象不存在");
        }
        var productCategory = await _productCategoryService.GetEntityByIdAsync(categoryBom.ProductCategoryId);
        // When the category has brands turned off, the brand filter is dropped by passing null.
        // Otherwise the given brandId is used, and it defaults to 0.
        if (!productCategory.BrandEnable)
        {
            brandId = null;
        }
        
        // Callers count pages from 1 and the service counts from 0, so page 3 becomes index 2. A
        // page of 0 or less maps to index 0, and each page holds a fixed 10 products.
        var pageIndex = page > 0 ? page - 1 : 0;
        var products = await _productService.GetPagedListAsync2(categoryBom.ProductCategoryId, brandId, searchText, "",
            false,
            pageIndex, 10, false, null, searchText1, searchText2, searchText3);

        var model = new CustomerProductBomListModel();

        foreach (var product in products)
        {
            var productBomItem = new CustomerProductBomItem();
            productBomItem.ProductGuid = product.Gid.ToString("N");
            productBomItem.ProductNo = product.ProductNo;
            var productParameters = await _productService.GetProductParametersAsync(product.Id);
            // For products whose category id equals 1, the parameters are reshaped to the fixed
            // name list below, in that order. Every listed name appears, a missing one gets an
            // empty string, and unlisted parameters are dropped. Products of any other category
            // keep all their parameters as returned.
            if (product.ProductCategoryId == 1)
            {
                string[] dellist = {"电池类型","电池容量","外壳型号","外壳尺寸","正极板","正极板数量","负极板","负极板数量","极柱方向","底壳颜色","大盖颜色","水帽颜色","提手颜色","电眼","隔板"};
                var newProductParameters = new Dictionary<string, object>();
                foreach (var od in dellist)
                {
                    var paraValue = productParameters.ContainsKey(od)
                        ? productParameters[od] : "";
                    newProductParameters.Add(od,paraValue);
                }

                productBomItem.ProductParameters = newProductParameters;
            }
            else
            {
                productBomItem.ProductParameters = productParameters;
            }
           
            model.ProductList.Add(productBomItem);
        }
        
        // Paging data comes from the same paged result as the rows. The AutoCreate, MustSelect and
        // fixed-quantity settings are copied from the BOM entry.
        model.LoadPagedList(products);
        model.AutoCreate = categoryBom.AutoCreate;
        model.MustSelect = categoryBom.MustSelect;
        model.FiexdQuantityEnable = categoryBom.FiexdQuantityEnable;
        model.FiexdQuantity = categoryBom.FiexdQuantity;
        
        return Json(model);
    }
}
