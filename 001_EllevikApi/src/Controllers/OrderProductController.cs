/*
 * Serves the HTTP endpoints for an order's line items: reading, creating, updating, deleting and
 * reordering them, plus the lookups a product-picker screen needs. Each action first resolves the
 * order from a Guid string. Most actions then load the contract through order.ContractId, whose
 * CustomerId scopes customer products and brands and whose CurrencyId formats money. The list
 * endpoints used while editing reject orders whose status is not Enquiry. For the BomDetail and
 * OrderItemBom display types, the order's category can be replaced by the category of the first
 * BasicConfig BOM entry. Writes and model shaping are left to the injected services and factories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Controllers;
using Ellevik.Api.Factories;
using Ellevik.Api.Factories.Brands;
using Ellevik.Api.Factories.Customers;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Customers;
using Ellevik.Api.Models.Orders;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Media;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Controllers
{
    /// <summary>
    /// 订单产品
    /// </summary>
    [Route("api/orders/[controller]")]
    public class OrderProductController : BaseAuthorizeController
    {
        /// <summary>
        /// Domain services for orders, contracts, products, customers and pictures; readonly, so
        /// they are assigned once in the constructor and never replaced.
        /// </summary>
        private readonly IProductCategoryService _productCategoryService;
        private readonly IProductCategoryBomService _categoryBomService;
        private readonly IContractService _contractService;
        private readonly ICustomerService _customerService;
        private readonly ICustomerProductService _customerProductService;
        private readonly ICustomerBrandService _customerBrandService;
        private readonly ICurrencyService _currencyService;
        private readonly IOrderService _orderService;
        private readonly IOrderProductService _orderProductService;
        private readonly IProductService _productService;
        private readonly IPictureMappingService _pictureMappingService;

        /// <summary>
        /// Factories that turn entities and paged lists into response models; the order product
        /// factory also performs the create and edit writes used by Post and Put.
        /// </summary>
        private readonly IProductCategoryModelFactory _productCategoryModelFactory;
        private readonly ICustomerProductFactory _customerProductFactory;
        private readonly IOrderProductModelFactory _orderProductModelFactory;
        private readonly IProductDisplayFieldFactory _productDisplayFieldFactory;
        private readonly IBrandModelFactory _brandModelFactory;

        /// <summary>
        /// Receives every dependency by injection and stores it as it is, with no checks.
        /// </summary>
        public OrderProductController(
            IProductCategoryService productCategoryService,
            IProductCategoryBomService categoryBomService,
            IContractService contractService,
            ICustomerService customerService,
            ICustomerProductService customerProductService,
            ICustomerBrandService customerBrandService,
            ICurrencyService currencyService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            IProductService productService,
            IPictureMappingService pictureMappingService,
            IProductCategoryModelFactory productCategoryModelFactory,
            ICustomerProductFactory customerProductFactory,
            IOrderProductModelFactory orderProductModelFactory,
            IProductDisplayFieldFactory productDisplayFieldFactory,
            IBrandModelFactory brandModelFactory)
        {
            _productCategoryService = productCategoryService;
            _categoryBomService = categoryBomService;
            _contractService = contractService;
            _customerService = customerService;
            _customerProductService = customerProductService;
            _customerBrandService = customerBrandService;
            _currencyService = currencyService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _productService = productService;
            _pictureMappingService = pictureMappingService;
            _productCategoryModelFactory = productCategoryModelFactory;
            _customerProductFactory = customerProductFactory;
            _orderProductModelFactory = orderProductModelFactory;
            _productDisplayFieldFactory = productDisplayFieldFactory;
            _brandModelFactory = brandModelFactory;
        }
        /// <summary>
        /// 基本产品信息
        /// </summary>
        /// <param name="idString"></param>
        /// <returns></returns>
        [HttpGet("{idString}")]
        public async Task<IActionResult> Get(string idString, string orderGid, string productGid = "")
        {
            // A non-numeric idString such as "create" leaves id at 0, which is then looked up like
            // any other id.
            int.TryParse(idString, out var id);
            OrderProduct entity = await _orderProductService.GetEntityByIdAsync(id);
            if (entity == null)
            {
                // A missing entity is accepted only when the route segment is "create" in any
                // casing, e.g. GET api/orders/OrderProduct/Create, so the factory can build a
                // blank model; any other unmatched id gets NotFound.
                if (!(idString.ToLower().Equals("create")))
                {
                    return await ErrorAsync(ResponseCode.NotFound, "");
                }
            }

            // The order and product Guids come from the query string and are set on the model
            // before preparation, so the factory has them even when entity is null.
            var model = new OrderProductModel()
            {
                OrderGid = orderGid,
                ProductGid = productGid,
            };
            // entity may be null here in the create case; the factory receives it together with
            // the pre-filled model.
            model = await _orderProductModelFactory.PrepareOrderProductModelAsync(model, entity);
            return Json(model);
        }
        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="model">提交模型</param>
        /// <returns></returns>
        [HttpPost()]
        public async Task<IActionResult> Post([FromBody] OrderProductModel model)
        {
            // OrderGid is converted with the ToGuid extension and must match an existing order,
            // otherwise NotFound is returned before anything is written.
            var order = await _orderService.GetOrderByGuidAsync(model.OrderGid.ToGuid());
            if (order == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            // The contract is loaded before the write because its CustomerId is needed for the
            // customer library check and its Gid for the response.
            var contract = await _contractService.GetEntityByIdAsync(order.ContractId);
            var product = await _productService.GetProductByGuidAsync(model.ProductGid.ToGuid());
            // A soft-deleted product is treated the same as a missing one.
            if (product == null || product.Deleted)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            
            // The factory creates the row from the model alone; the lookups above only gate the
            // write and are not passed along.
            await _orderProductModelFactory.PostOrderProductModelAsync(model, SubmitMethod.Create);
            //添加到客户电池库
            if((await _customerProductService.GetListByCustomerIdAsync(contract.CustomerId))
                .ToList().Find(m => m.ProductId == product.Id) == null)
            {
                // Runs only when none of the customer's product rows has this product's Id, so
                // this path adds a product to the customer's library at most once. The customer is
                // loaded again by id to get its Gid, because AddCustomerProduct takes Guids.
                await _customerProductService.AddCustomerProduct(await _customerService.GetEntityByIdAsync(contract.CustomerId).GetAsync(m => m.Gid), product.Gid);
            }

            // The contract Gid is returned in "N" format, 32 hex digits with no hyphens.
            var r = new { contractId = contract.Gid.ToString("N") };
            return Success(r);

        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] OrderProductModel model)
        {
            // Checks run in the order order, product, then the order product row; the first one
            // missing returns NotFound and the later lookups do not run.
            var order = await _orderService.GetOrderByGuidAsync(model.OrderGid.ToGuid());
            if (order == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            var product = await _productService.GetProductByGuidAsync(model.ProductGid.ToGuid());
            if (product == null || product.Deleted)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            // The route id is only checked for existence; the edit below is driven by the model,
            // not by this entity.
            var entity = await _orderProductService.GetEntityByIdAsync(id);
            if (entity == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            

            await _orderProductModelFactory.PostOrderProductModelAsync(model, SubmitMethod.Edit);
            // Unlike Post, the contract is loaded only after the edit, just to return its Gid.
            var contractId = (await _contractService.GetEntityByIdAsync(order.ContractId)).Gid.ToString("N");

            var r = new { contractId };
            return Success(r);
        }



        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id, string orderGid)
        {
            // orderGid comes from the query string; it is used to validate the request and to pick
            // which totals to recompute after the removal.
            var order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if (order == null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            var entity = await _orderProductService.GetEntityByIdAsync(id);
            if (entity == null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            // The row is deleted first so that the recalculations below run without it.
            await _orderProductService.DeleteAsync(entity);
            

            // The order total is recomputed before the contract total.
            await _orderService.CalculateOrderTotalAsync(order.Id);
            await _contractService.CalculateTotalMoneyAsync(order.ContractId);
            return Success();
        }

        #region 订单详情

        /// <summary>
        /// 获取详情
        /// </summary>
        /// <param name="orderGid"></param>
        /// <returns></returns>
        [HttpGet("GetDetail")]
        public async Task<IActionResult> GetDetail(string orderGid)
        {
            Order order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if (order == null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            var contract = await _contractService.GetEntityByIdAsync(order.ContractId);
            // The category parameters supply the display name and the Sku and WeightSku suffixes
            // appended to the totals below.
            ProductCategoryParaModel categoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(order.ProductCategoryId);
            // Hidden order products are excluded; the same list feeds both the grid and the
            // quantity total.
            var orderProductList = await _orderProductService.GetPagedListAsync(order.Id, showHidden: false);

            // Page is fixed at 1 and PageSize is left at the model's default.
            ProductDisplayFieldPagedListModel productDisplayFieldPagedListModel = new ProductDisplayFieldPagedListModel
            {
                Page = 1,
                ProductCategoryId = order.ProductCategoryId,
                CustomerId = contract.CustomerId,
                OrderId = order.Id
            };
            var orderGidString = order.Gid.ToString("N");
            var contractGidString = contract.Gid.ToString("N");
            var productCategoryName = categoryPara.Name;
            // orderFieldDisplay is true, as in the non-BOM branch of the header endpoints.
            var tableOptionsModels = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(order.ProductCategoryId, ProductDisplayFieldType.Order, orderFieldDisplay: true);
            var orderProductDisplayFieldPagedListModel = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(productDisplayFieldPagedListModel, orderProductList, ProductDisplayFieldType.Order);
            
            
            // Both money totals are values already stored on the order, formatted with the
            // contract's currency code; nothing is summed here.
            decimal totalCostMoneyWithTax = order.OrderTotalCostMoney;
            Currency currency = await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId);
            var totalCostMoney = totalCostMoneyWithTax.MoneyToString(true, (currency.CurrencyCode));
            decimal totalMoneyWithTax = order.OrderTotalMoney;
            Currency curren = await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId);
            string totalMoney =totalMoneyWithTax.MoneyToString(true, (curren.CurrencyCode));
            // The pictures mapped to the order are returned as they are, alongside the totals.
            var pictureMappings = await _pictureMappingService.GetListAsync(order);
            // isExceedPrice is true when the order total is above its cost total, e.g. 1200
            // against 1000; equal values give false. Weights use "#0.##", so 12.346 becomes
            // "12.35" and 3 becomes "3" before the unit suffix. totalCount sums SalesQuantity over
            // the listed lines rather than reading a stored field.
            var r = new { orderGidString, contractGidString, 
                productCategoryName, tableOptionsModels, orderProductDisplayFieldPagedListModel,
                totalCostMoney, totalMoney, pictureMappings,
                isExceedPrice = order.OrderTotalMoney > order.OrderTotalCostMoney,
                totalWeight = order.OrderTotalWeight.ToString("#0.##") + categoryPara.WeightSku,
                totalNetWeight = order.OrderTotalNetWeight.ToString("#0.##") + categoryPara.WeightSku,
                totalCount = orderProductList.Sum(op => op.SalesQuantity).ToString("#0.##") + categoryPara.Sku
            };
            return Json(r);

        }



        #endregion

        #region 添加订单商品

        /// <summary>
        /// 获取表头
        /// </summary>
        /// <param name="orderGid">订单</param>
        /// <returns></returns>
        [HttpGet("GetProductDisplayFieldListHead")]
        public async Task<IActionResult> GetProductDisplayFieldListHead(string orderGid, int productDisplayFieldTypeId = (int)ProductDisplayFieldType.Inquiry, bool findBom = false)
        {
            Order order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if (order == null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            // The order's category with order fields shown is the default, and it applies to
            // Inquiry and every other non-BOM type.
            int categoryId = order.ProductCategoryId;
            bool orderFieldDisplay = true;
            // For BomDetail and OrderItemBom, order fields are always hidden. The category
            // switches to the BOM base category only when findBom is true and such an entry
            // exists.
            if (productDisplayFieldTypeId == (int)ProductDisplayFieldType.BomDetail || productDisplayFieldTypeId == (int)ProductDisplayFieldType.OrderItemBom)
            {
                orderFieldDisplay = false;
                // The first BOM row flagged BasicConfig is used and any others are ignored; with
                // none flagged, the order's own category stays.
                var basicConfig = (await _categoryBomService.GetListAsync(order.ProductCategoryId))
                    .ToList().FindAll(cb => cb.BasicConfig).FirstOrDefault();
                if (basicConfig != null && findBom)
                {
                    categoryId = basicConfig.ProductCategoryId;
                }
            }

            IList<TableOptionsModel> headerData = await _productDisplayFieldFactory
                .PrepareTableOptionsModelAsync(categoryId, (ProductDisplayFieldType)productDisplayFieldTypeId, orderFieldDisplay: orderFieldDisplay);
            
            // The name is looked up from categoryId, so it names the BOM category when the switch
            // above happened.
            var r = new { productCategoryName = (await _productCategoryService.GetEntityByIdAsync(categoryId)).Name, headerData };

            return Json(r);
        }
        /// <summary>
        /// 获取询价单/订单下的产品
        /// </summary>
        /// <param name="orderGid"></param>
        /// <param name="searchText"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [HttpGet("GetProductDisplayFieldList")]
        public async Task<IActionResult> GetProductDisplayFieldList(string orderGid, int productDisplayFieldTypeId = (int)ProductDisplayFieldType.Inquiry,
            string searchText = "", int page = 1, int pageSize = 0, string filterStr = "")
        {
            Order order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if (order == null)
            {
                return Error(ResponseCode.NotFound, "订单信息不存在");
            }
            // Only orders still in Enquiry status can be listed here; a submitted order gets an
            // error carrying the InternalServerError code.
            if (order.OrderStatus != OrderStatus.Enquiry)
            {
                return Error(ResponseCode.InternalServerError, "订单已提交，不可编辑");
            }

            int productCategoryId = order.ProductCategoryId;
            // Unlike the header endpoint there is no findBom flag: any BOM display type switches
            // to the BasicConfig category whenever one exists.
            if (productDisplayFieldTypeId == (int)ProductDisplayFieldType.BomDetail || productDisplayFieldTypeId == (int)ProductDisplayFieldType.OrderItemBom)
            {
                var basicConfig = (await _categoryBomService.GetListAsync(order.ProductCategoryId))
                    .ToList().FindAll(cb => cb.BasicConfig).FirstOrDefault();
                if (basicConfig != null)
                {
                    productCategoryId = basicConfig.ProductCategoryId;
                }
            }
            ProductDisplayFieldPagedListModel model = new ProductDisplayFieldPagedListModel
            {
                Page = page,
                PageSize = pageSize,
                ProductCategoryId = productCategoryId,
                OrderId = order.Id
            };

            // The rows are the order's own non-hidden products, while the model carries the
            // category chosen above and the requested paging.
            var orderProductList = await _orderProductService.GetPagedListAsync(order.Id, showHidden: false);

            model = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(
                 model, orderProductList, (ProductDisplayFieldType)productDisplayFieldTypeId);

            return Json(model);

        }




        /// <summary>
        /// 获取产品Bom表信息
        /// </summary>
        /// <param name="orderGid">订单</param>
        /// <param name="searchText">查询条件</param>
        /// <param name="page">分页</param>
        /// <param name="pageSize">分页大小</param>
        /// <returns></returns>
        [HttpGet("SelectBomProductList")]
        public async Task<IActionResult> SelectBomProductList(string orderGid, string searchText = "", int page = 1, int pageSize = 0, string filterStr = "")
        {
            Order order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if (order == null)
            {
                return Error(ResponseCode.NotFound, "订单信息不存在");
            }
            if (order.OrderStatus != OrderStatus.Enquiry)
            {
                return Error(ResponseCode.InternalServerError, "订单已提交，不可编辑");
            }
            //查看bom表
            var bom = (await _categoryBomService.GetListAsync(order.ProductCategoryId))
                .ToList().FindAll(cb => cb.BasicConfig).FirstOrDefault();
            // With no BasicConfig BOM entry, the endpoint returns the JSON string "next" instead
            // of a paged model, so a caller must check for it before reading the result as a list.
            if (bom == null)
            {
                return Json("next");
            }

            // Only the BOM category is set and no OrderId, because these products come from a
            // catalog search rather than from the order.
            ProductDisplayFieldPagedListModel model = new ProductDisplayFieldPagedListModel
            {
                Page = page,
                PageSize = pageSize,
                ProductCategoryId = bom.ProductCategoryId
            };
            //产品列表展示
            IPagedList<Product> products = await _productService.GetPagedListAsync(bom.ProductCategoryId, showHidden: false,
                    searchText: searchText,
                    pageIndex: model.PageIndex, pageSize: model.PageSize);

            // The catalog page for the BOM category, filtered by searchText with hidden products
            // excluded, is shaped with the BomDetail layout.
            model = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(
                 model, products, ProductDisplayFieldType.BomDetail);

            return Json(model);
        }



        /// <summary>
        /// 选择产品界面前，获取部分信息
        /// </summary>
        /// <param name="orderGid">订单</param>
        /// <param name="productDisplayFieldTypeId">产品查询显示形式</param>
        /// <param name="findBom">是否从Bom找类别</param>
        /// <returns></returns>
        [HttpGet("SelectProductListPre")]
        public async Task<IActionResult> GetSelectProductListPre(string orderGid, int productDisplayFieldTypeId = (int)ProductDisplayFieldType.Inquiry, bool findBom = false)
        {

            Order order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if (order == null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            // The contract supplies the customer whose brands fill the brand list.
            Contract contract = await _contractService.GetEntityByIdAsync(order.ContractId);
            int categoryId = order.ProductCategoryId;
            bool orderFieldDisplay = true;

            // The category is chosen the same way as in GetProductDisplayFieldListHead: BOM types
            // hide order fields and switch category only with findBom and a BasicConfig entry.
            if (productDisplayFieldTypeId == (int)ProductDisplayFieldType.BomDetail || productDisplayFieldTypeId == (int)ProductDisplayFieldType.OrderItemBom)
            {
                orderFieldDisplay = false;
                var basicConfig = (await _categoryBomService.GetListAsync(order.ProductCategoryId))
                    .ToList().FindAll(cb => cb.BasicConfig).FirstOrDefault();
                if (basicConfig != null && findBom)
                {
                    categoryId = basicConfig.ProductCategoryId;
                }
            }
            //返回数据
            
            ProductCategory productCategory = await _productCategoryService.GetEntityByIdAsync(categoryId);
            // brandList stays null, and is serialized as null, when the category does not enable
            // brands.
            object brandList = null;
            if (productCategory.BrandEnable)
            {
                brandList = await _brandModelFactory.PrepareBrandSelectListItemAsync(contract.CustomerId);
            }
            // These are the two sources SelectProductList can search. It matches only
            // "customerProducts", and any other value falls through to the catalog search.
            List<SelectListItem> productCategoryStatusList = new List<SelectListItem>
            {
                new SelectListItem{Text="客户商品库", Value ="customerProducts"},
                new SelectListItem{Text="成品电池库", Value = "finishedProducts" }
            };

            IList<TableOptionsModel> headerData = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(categoryId,
                (ProductDisplayFieldType)productDisplayFieldTypeId, orderFieldDisplay: orderFieldDisplay);

            // The defaults start the picker with no brand selected and the customer library as the
            // source.
            var r = new
            {
                productCategoryName = (await _productCategoryService.GetEntityByIdAsync(categoryId)).Name,
                headerData,
                productCategoryStatusList,
                brandList,
                brandId = 0,
                productCategoryStatus = "customerProducts"
            };

            return Json(r);
        }
        /// <summary>
        /// 产品下拉框索引
        /// </summary>
        /// <param name="orderGid"></param>
        /// <param name="productCategoryStatus"></param>
        /// <param name="brandId"></param>
        /// <param name="searchText"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="filterStr"></param>
        /// <returns></returns>
        [HttpGet("SelectProductList")]
        public async Task<IActionResult> SelectProductList(string orderGid, string productCategoryStatus, int? brandId = null,
            string searchText = "", int page = 1, int pageSize = 25, string filterStr = "")
        {
            Order order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if (order == null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            if (order.OrderStatus != OrderStatus.Enquiry)
            {
                return Error(ResponseCode.InternalServerError, "订单已提交，不可编辑");
            }

            // PageSize is not set on this model; the request's pageSize goes straight to the
            // product queries instead.
            ProductDisplayFieldPagedListModel model = new ProductDisplayFieldPagedListModel
            {
                Page = page,
                ProductCategoryId = order.ProductCategoryId,
                OrderId = order.Id
            };

            int customerId = (await _contractService.GetEntityByIdAsync(order.ContractId)).CustomerId;
            var category = await _productCategoryService.GetEntityByIdAsync(order.ProductCategoryId);
            IList<CustomerBrand> customerBrands = await _customerBrandService.GetListAsync(customerId);
            // An explicit brandId wins as a one-element array, e.g. 7 gives [7]. Otherwise every
            // brand id linked to the customer is used, or an empty array when the customer has
            // none.
            int[] brandIds = brandId == null ? (customerBrands.Count == 0 ? Array.Empty<int>() : customerBrands.Select(cb => cb.BrandId).ToArray()) : new int[] { brandId.Value };
            // When the category does not enable brands, both brand filters are cleared to null
            // before either query runs.
            if (!category.BrandEnable) { brandId = null; brandIds = null; };

            //询价单需要的产品
            IPagedList<Product> products;
            // A case-insensitive match on "customerProducts" searches the customer's own products,
            // filtered by the single brandId. Any other value searches the category catalog using
            // the brandIds set.
            if (productCategoryStatus.Equals("customerProducts", StringComparison.CurrentCultureIgnoreCase))
            {
                products = await _productService.GetPageListForCustomerAsync(customerId, order.ProductCategoryId, brandId, 0, searchText,
                        model.PageIndex, pageSize);
            }
            else
            {
                products = await _productService.GetPagedListAsync3(order.ProductCategoryId, brandIds, searchText,
                    pageIndex: model.PageIndex, pageSize: pageSize);
            }

            // Both sources are shaped with the BomDetail layout, whichever one was queried.
            model = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelAsync(
                 model, products, ProductDisplayFieldType.BomDetail);

            return Json(model);
        }

        /// <summary>
        /// 产品表格获取数据
        /// </summary>
        /// <param name="orderGid">订单</param>
        /// <param name="searchText">查询字段</param>
        /// <param name="page">当前页</param>
        /// <param name="pageSize">当前页大小</param>
        /// <returns></returns>
        [HttpGet("GetList")]
        public async Task<IActionResult> GetListAsync(string orderGid, string searchText = "", int page = 1, int pageSize = 0)
        {
            Order order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if (order == null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            if (order.OrderStatus != OrderStatus.Enquiry)
            {
                return Error(ResponseCode.InternalServerError, "订单已提交，不可编辑");
            }
            var contract = await _contractService.GetEntityByIdAsync(order.ContractId);
            var model = new CustomerProductPagedListModel { Page = page, PageSize = pageSize, ProductCategoryId = order.ProductCategoryId };
            // The customer's products in the order's category are listed with no brand filter. The
            // status filters are fixed values, not taken from the request.
            IPagedList<CustomerProduct> customerProducts = await _customerProductService.GetPagedListAsync(
                    customerId: contract.CustomerId, productCategoryId: order.ProductCategoryId,
                    brandId: null,
                    customerProductStatusId: 30, 
                    stockClassificationStatusId: 1, searchText: searchText,
                    pageIndex: model.PageIndex, pageSize: model.PageSize);

            model = await _customerProductFactory.PrepareCustomerProductPagedListModelAsync(model, customerProducts);
            return Json(model);
        }
        #endregion

        /// <summary>
        /// 订单拖拽排序
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("drag")]
        public async Task<IActionResult> PostDrag([FromBody] Models.Contracts.ContractOrderModel model)
        {
            // A null body or an empty DataSource is rejected before any lookup.
            if (model == null || model.DataSource.Count == 0)
            {
                return Error(ResponseCode.NotFound, "信息不能为空");
            }
            List<OrderProduct> orderProductList = new List<OrderProduct>();
            // Positions start at 1 and follow the order of DataSource. Entries whose id does not
            // parse, or whose row does not exist, are skipped without using a position; e.g. ids
            // 5, x, 9 give 5→1 and 9→2.
            int displayOrder = 1;
            foreach (var pair in model.DataSource)
            {
                // Each DataSource entry is read by its "id" key, turned into a string and then
                // parsed.
                if (int.TryParse(pair["id"].ToString(), out int id))
                {
                    OrderProduct orderProduct = await _orderProductService.GetEntityByIdAsync(id);
                    if (orderProduct == null)
                    {
                        continue;
                    }
                    orderProduct.DisplayOrder = displayOrder;
                    displayOrder++;
                    orderProductList.Add(orderProduct);
                }
            }
            // All reordered rows are saved in a single UpdateAsync call after the loop; rows not
            // listed keep their previous DisplayOrder.
            await _orderProductService.UpdateAsync(orderProductList);
            return Success();
        }

    }
}
