/*
 * Lets a client browse products for a given customer and attach a product to that customer. Both
 * actions first look up the customer by GUID and return a NotFound error if it does not exist.
 * Listing pages through all products, filtered by category, brand and search text and sorted by
 * name. Adding resolves the product by GUID and inserts a published CustomerProduct link holding
 * both ids.
 */
using Ellevik.Api.Factories.Products;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Customers;
using Ellevik.Services.Products;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Customers;

/// <summary>
/// 客户常规产品API
/// </summary>
[Route("api/customers/[controller]")]
public class CustomerGeneralProductController : BaseAuthorizeController
{
    #region fields

    private readonly IProductService _productService;
    private readonly ICustomerService _customerService;
    private readonly ICustomerProductService _customerProductService;
    private readonly IProductModelFactory _productFactory;

    #endregion

    #region ctor

    public CustomerGeneralProductController(
        IProductService productService,
        ICustomerService customerService,
        ICustomerProductService customerProductService,
        IProductModelFactory productFactory)
    {
        this._productService = productService;
        this._customerService = customerService;
        this._customerProductService = customerProductService;
        this._productFactory = productFactory;
    }
    #endregion

    #region method

    [HttpGet("GetList")]
    public async Task<IActionResult> GetListAsync(string customerGid, int categoryId, int brandId, int page = 1, int pageSize = 0, string searchText = "")
    {
        // The customer lookup only decides whether the request may go on; the product query below
        // does not receive it.
        var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
        if (customer == null)
            return Error(ResponseCode.NotFound, "对象不存在");

        // The 1-based page becomes a 0-based index, with anything below 1 clamped: page 1 gives 0,
        // page 3 gives 2, and page 0 or -2 gives 0.
        var pageIndex = page > 0 ? page - 1 : 0;
        var products = await _productService.GetPagedListAsync(categoryId, brandId, searchText: searchText
            , sortType: Core.Domain.Common.SortType.NameAsc
            ,pageIndex: pageIndex, pageSize: pageSize);

        // The items are wrapped in an anonymous object so the JSON has a single "items" property.
        var model = new
        {
            items = await _productFactory.GetProductItemListAsync(products)
        };

        return Json(model);
    }

    [HttpGet("Add")]
    public async Task<IActionResult> Add(string customerGid, string productGuid)
    {
        var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
        if (customer == null)
            return Error(ResponseCode.NotFound, "对象不存在");

        // Both GUIDs must resolve; either missing returns the same NotFound message.
        var product = await _productService.GetProductByGuidAsync(productGuid.ToGuid());
        if (product == null)
            return Error(ResponseCode.NotFound, "对象不存在");

        // The new link stores the internal ids of the customer and product, not their GUIDs, and
        // starts as published and not deleted.
        var item = new CustomerProduct()
        {
            CustomerId = customer.Id,
            ProductId = product.Id,
            SupplierId = 1,  //永远是1
            CustomerProductStatusId = 10,
            Published = true,
            Deleted = false
        };
        await _customerProductService.InsertAsync(item);

        return Success();
    }

    #endregion
}
