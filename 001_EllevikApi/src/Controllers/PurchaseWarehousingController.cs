/*
 * Offers a receiving view across every Committed purchase of one product category and books
 * received quantities per purchase line. GetDetail builds a header list for a data table and one
 * row dictionary per purchase line. The rows are keyed by the same data names as the headers, and
 * a total of the requested quantities comes with them. PurchaseWarehousing takes a map from
 * purchase line id to received quantity and checks a date and the quantities. It then adds each
 * quantity to the product's stock and writes it to the line, without changing any purchase's
 * status.
 */
using Ellevik.Services.Brands;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models;
using Ellevik.Api.Models.Purchases;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Services.Products;
using Ellevik.Services.Purchases;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Core.Domain.Orders;
using Ellevik.Services.Orders;
using Ellevik.Core.Domain.Warehouses;

namespace Ellevik.Api.Controllers
{
    public class PurchaseWarehousingController : BaseAuthorizeController
    {
        #region Fields

        private readonly IProductCategoryService _IProductCategoryService;
        private readonly IPurchaseService _PurchaseService;
        private readonly IPurchaseProductService _IPurchaseProductService;
        private readonly IProductCategoryAttributeService _ProductAttributeService;
        private readonly IOrderProductAttributeValueService _orderProductAttributeService;
        private readonly IBrandService _brandService;
        private readonly IProductService _productService;

        #endregion
        #region Ctor

        public PurchaseWarehousingController(IProductCategoryService productCategoryService,
           IPurchaseService purchaseService,
           IPurchaseProductService purchaseProductService,
           IProductCategoryAttributeService productAttributeService,
           IOrderProductAttributeValueService orderProductAttributeValueService,
           IBrandService brandService,
           IProductService productService)
        {
            _IProductCategoryService = productCategoryService;
            _PurchaseService = purchaseService;
            _IPurchaseProductService = purchaseProductService;
            _ProductAttributeService = productAttributeService;
            _orderProductAttributeService = orderProductAttributeValueService;
            _brandService = brandService;
            _productService = productService;
        }

        #endregion

        [HttpGet("GetDetail")]
        public async Task<IActionResult> GetDetail(int productCategoryId)
        {
            var parentProductCategory = await _IProductCategoryService.GetEntityByIdAsync(productCategoryId);
            var productAttributes = await _ProductAttributeService.GetListByProductCategoryIdAsync(parentProductCategory.Id);


            // Headers follow column order: number, name, brand (only when the category has
            // BrandEnable), stock quantity and requested quantity. Each data value is a key in the
            // row dictionaries built below.
            var productTitleList = new List<DataTablesColumnModel>();
            var firstOptions = new DataTablesColumnModel
            {
                data = "ProductNo",
                title = "商品编号"
            };
            productTitleList.Add(firstOptions);
            var options4 = new DataTablesColumnModel
            {
                data = "ProductName",
                title = "商品名称"
            };
            productTitleList.Add(options4);
            if (parentProductCategory.BrandEnable)
            {
                var options5 = new DataTablesColumnModel
                {
                    data = "Brand",
                    title = "品牌"
                };
                productTitleList.Add(options5);
            }
            var options6 = new DataTablesColumnModel
            {
                data = "Quantity",
                title = "库存数量"
            };
            productTitleList.Add(options6);
            var options7 = new DataTablesColumnModel
            {
                data = "PurchaseQuantity",
                title = "申购数量"
            };
            productTitleList.Add(options7);

            // Purchases are filtered to this category and to Committed status, fetched as one page
            // of int.MaxValue, and only their ids are kept.
            var purchaseIdList = (await _PurchaseService.GetPagedListAsync(parentProductCategory.Id, (int)PurchaseStatus.Committed, 0, "", 0, int.MaxValue, false)).Select(p => p.Id).ToArray();

            // All lines of those purchases are fetched in one call by the id list.
            var purchaseProducts = (await _IPurchaseProductService.GetListAsync(purchaseIdList)).ToList();

            var orderProductIdList = purchaseProducts.Select(pd => pd.OrderProductId).Distinct().ToArray();
            var orderProductAttributes = (await _orderProductAttributeService.GetListAsync(orderProductIdList)).ToList();
            var purchaseProductList = new List<Dictionary<string, object>>();
            foreach (var purchaseProduct in purchaseProducts)
            {
                // Each line costs one product lookup and, for a branded product, one brand lookup.
                var product = await _productService.GetEntityByIdAsync(purchaseProduct.ProductId);


                // "#0.##" drops trailing zeros and rounds to two places: 3.000 shows as "3", 12.5
                // as "12.5" and 0.456 as "0.46".
                var dictionary = new Dictionary<string, object>
                {
                    { "Id", purchaseProduct.Id },
                    { "ProductNo", product.ProductNo },
                    { "ProductName", product.ProductName },
                    { "Quantity", product.Quantity.ToString("#0.##") },
                    { "PurchaseQuantity", purchaseProduct.PurchaseQuantity.ToString("#0.##") }
                };

                // Brand is added even when the category hides the brand column. BrandId 0 gives
                // the no-brand text, and an id that finds no brand gives null.
                dictionary.Add("Brand", product.BrandId == 0 ? "无品牌" : (await _brandService.GetEntityByIdAsync(product.BrandId))?.BrandName);

                purchaseProductList.Add(dictionary);
            }

            // The total sums the requested quantity of every listed line and uses the same
            // two-decimal format.
            var model = new
            {
                purchaseCategoryName = parentProductCategory.Name,
                stockClassificationStatusId = parentProductCategory.StockClassificationStatusId,
                headerName = productTitleList,
                contentName = purchaseProductList,
                purchaseTotalQuantity = purchaseProducts.Sum(pd => pd.PurchaseQuantity).ToString("#0.##")
            };

            return Json(model);
        }

        [HttpPost("PurchaseWarehousing")]
        public async Task<IActionResult> PurchaseWarehousing(CompletedPurchaseModel model)
        {
            // The date is required here, so null, empty or unparsable text is refused. This action
            // only checks it and does not store it.
            if (!DateTime.TryParse(model.CompletedDate, out DateTime parsedDate))
            {
                return Error(ResponseCode.InternalServerError, "日期格式不正确");
            }

            // Compared with midnight today, so any time later today is refused too.
            if (DateTime.Compare(parsedDate, DateTime.Today) > 0)
            {
                return Error(ResponseCode.InternalServerError, "入库日期不能晚于今天");
            }

            // All quantities are checked before any write, and zero is refused as well as
            // negatives.
            foreach (var item in model.InStorageQuantityDic)
            {
                if (item.Value <= 0)
                {
                    return Error(ResponseCode.NotFound, "入库数量不能小于零");
                }
            }

            foreach (var purchaseProductIdWithQuantity in model.InStorageQuantityDic)
            {
                // Keys are purchase line ids as text, and int.Parse throws on a key that is not a
                // whole number.
                var purchaseProduct = await _IPurchaseProductService.GetEntityByIdAsync(int.Parse(purchaseProductIdWithQuantity.Key));

                // A missing line ends the request with an error, but lines handled earlier in this
                // loop are already stored.
                if (purchaseProduct == null)
                {
                    return Error(ResponseCode.InternalServerError, "商品入库错误");
                }

                var productEntity = await _productService.GetEntityByIdAsync(purchaseProduct.ProductId);
                // Only Quantity grows here; LockQuantity is left as it was.
                productEntity.Quantity += purchaseProductIdWithQuantity.Value;
                await _productService.UpdateAsync(productEntity);

                // The line's received quantity is overwritten, not added to. A line at 4 posted
                // with 6 ends at 6, while the product's stock still gains 6.
                purchaseProduct.InStorageQuantity = purchaseProductIdWithQuantity.Value;
                await _IPurchaseProductService.UpdateAsync(purchaseProduct);
            }

            return Success();
        }
    }
}
