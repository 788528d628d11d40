/*
 * Shows a purchase's lines for costing and books received goods into stock. Get loads one purchase
 * by its Guid text and has the product and purchase factories build the column headers and the row
 * list. CompletedPurchase takes that same model type back and checks that the purchase is still
 * Committed, that no quantity is negative and that the completion date is valid. It then adds each
 * row's received amount to the product and to the purchase line. When Type is 3 it also writes
 * each row's cost to the linked order product and recomputes the order total, and a completion
 * date, when given, closes the purchase.
 */
using AutoMapper;
using Ellevik.Api.Factories.Products;
using Ellevik.Api.Factories.Purchases;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Products;
using Ellevik.Api.Models.Purchases;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Services.Purchases;
using Ellevik.Services.Security;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers
{
    /// <summary>
    /// 商品采购价管理 api
    /// </summary>
    [Route("api/purchases/purchaseprice")]
    [ApiController]
    public class PurchasePriceController : BaseAuthorizeController
    {
        #region Fields

        /// <summary>
        /// The currency, contract, order and order product services are read only by
        /// CompletedPurchase, and the values taken from them matter only when Type is 3.
        /// </summary>
        private readonly Services.Common.ICurrencyService _currencyService;
        private readonly Services.Contracts.IContractService _contractService;
        private readonly IPurchaseService _purchaseService;
        private readonly IPurchaseProductService _purchaseProductService;
        private readonly Services.Orders.IOrderService _orderService;
        private readonly Services.Orders.IOrderProductService _orderProductService;
        private readonly Services.Products.IProductService _productService;
        private readonly IPurchaseFactory _purchaseFactory;
        private readonly IProductModelFactory _productFactory;

        #endregion

        #region Ctor

        public PurchasePriceController(Services.Common.ICurrencyService currencyService,
            Services.Contracts.IContractService contractService,
            IPurchaseService purchaseService,
            IPurchaseProductService purchaseProductService,
            Services.Orders.IOrderService orderService,
            Services.Orders.IOrderProductService orderProductService,
            Services.Products.IProductService productService,
            IPurchaseFactory purchaseFactory,
            IProductModelFactory productFactory)
        {
            _currencyService = currencyService;
            _contractService = contractService;
            _purchaseService = purchaseService;
            _purchaseProductService = purchaseProductService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _productService = productService;
            _purchaseFactory = purchaseFactory;
            _productFactory = productFactory;
        }

        #endregion

        /// <summary>
        /// 商品采购
        /// </summary>
        /// <param name="gid"></param>
        /// <param name="type">1.远程采购，2.本地采购，3.定制采购</param>
        /// <param name="costCurrencyId"></param>
        /// <returns></returns>
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid, int type = 0, int costCurrencyId = 0)
        {
            Purchase purchase = await _purchaseService.GetPurchaseByGuidAsync(gid.ToGuid());
            if (purchase == null)
                return Error(ResponseCode.NotFound, "对象不存在");

            // Headers are built from a new empty pre-model and the purchase's product category.
            var table = await _productFactory.PrepareProductListPreModelAsync(new(), purchase.ProductCategoryId);

            // Page 0 with int.MaxValue as page size asks for the lines of this purchase in a
            // single page.
            var purchaseProducts = await _purchaseProductService.GetPagedListAsync(purchase.Id, 0, int.MaxValue, false);
            // Type and CostCurrencyId are not read from the purchase but echoed from the query, so
            // they come back in the same model type that CompletedPurchase takes.
            var model = new PurchaseProductPagedListModel()
            {
                Gid = purchase.Gid.ToString("N"),
                ProductCategoryId = purchase.ProductCategoryId,
                PlannedCompletionDate = purchase.PlannedCompletionDateUtc.UtcDateTimeToString(),
                Type = type,
                CostCurrencyId = costCurrencyId,
                TableHeadTitles = table
            };

            model = await _purchaseFactory.PreparePurchaseProductPagedListModelAsync(model, purchaseProducts);

            return Json(model);
        }

        /// <summary>
        /// 商品采购完成入库
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("completedPurchase")]
        public async Task<IActionResult> CompletedPurchase(PurchaseProductPagedListModel model)
        {
            Purchase purchase = await _purchaseService.GetPurchaseByGuidAsync(model.Gid.ToGuid());
            if (purchase == null)
                return Error(ResponseCode.NotFound, "采购单不存在");
            // Only a Committed purchase can be received; any other status, including Completed, is
            // refused before the order, the contract or any line is touched.
            if (purchase.PurchaseStatus != PurchaseStatus.Committed)
                return Error(ResponseCode.NotFound, "采购单状态不匹配，请刷新重试");

            // Order and contract are loaded up front but are used only for Type 3 rows, where the
            // order is updated and recalculated.
            Core.Domain.Orders.Order order =await _orderService.GetEntityByIdAsync(purchase.OrderId);

            Core.Domain.Contracts.Contract contract = await _contractService.GetEntityByIdAsync(purchase.ContractId);

            // All rows are checked before the first write, so one negative quantity refuses the
            // whole request. A row without the inStorageQuantity key passes this check.
            foreach (var item in model.PurchaseProductList)
            {
                if (item.ContainsKey("inStorageQuantity") && decimal.Parse(item["inStorageQuantity"]?.ToString()) < 0)
                {
                    return Error(ResponseCode.NotFound, "入库数量不能小于零");
                }
            }

            // The date is checked before anything is stored, so a refused date changes no stock.
            DateTime parsedDate = default;
            // An empty or whitespace date skips both checks; parsedDate then stays default and the
            // purchase is left open further down.
            if (!string.IsNullOrWhiteSpace(model.CompletedDate))
            {
                if (!DateTime.TryParse(model.CompletedDate, out parsedDate))
                {
                    return Error(ResponseCode.InternalServerError, "日期格式不正确");
                }

                // DateTime.Today is midnight, so a value with today's date and any later time of
                // day compares greater and is refused; a plain date of today passes.
                if (DateTime.Compare(parsedDate, DateTime.Today) > 0)
                {
                    return Error(ResponseCode.InternalServerError, "完成日期不能晚于今天");
                }
            }

            // Looked up once for all rows; only its Rate is read, and only when a Type 3 cost
            // currency differs from the contract's.
            var costCurrency = await _currencyService.GetCurrencyByIdAsync(model.CostCurrencyId);
            // Ids of the lines that belong to this purchase. A posted id from another purchase is
            // skipped without error, so rows cannot change stock outside this purchase.
            var purchaseProductIds = (await _purchaseProductService.GetPagedListAsync(purchase.Id, 0, int.MaxValue, false))
                .Select(p => p.Id)
                .ToHashSet();
            foreach (var dic in model.PurchaseProductList)
            {
                var purchaseProduct = await _purchaseProductService.GetEntityByIdAsync(int.Parse(dic["id"]?.ToString()));
                if (purchaseProduct != null && purchaseProductIds.Contains(purchaseProduct.Id))
                {
                    // A quantity that does not parse becomes 0, so the row still saves the product
                    // and the line but changes no amounts.
                    decimal.TryParse(dic["inStorageQuantity"]?.ToString(), out decimal inStorageQuantity);

                    var productEntity = await _productService.GetEntityByIdAsync(purchaseProduct.ProductId);
                    // Received stock raises both stock and locked quantity by the same amount. For
                    // example, receiving 5 when Quantity is 20 and LockQuantity is 8 leaves 25 and
                    // 13.
                    productEntity.Quantity += inStorageQuantity;
                    productEntity.LockQuantity += inStorageQuantity;
                    await _productService.UpdateAsync(productEntity);

                    // InStorageQuantity accumulates, so calls on the same open purchase add up:
                    // receiving 3 and then 4 gives 7.
                    purchaseProduct.InStorageQuantity += inStorageQuantity;
                    await _purchaseProductService.UpdateAsync(purchaseProduct);

                    if (model.Type == 3)
                    {
                        var orderProduct = await _orderProductService.GetEntityByIdAsync(purchaseProduct.OrderProductId);
                        // An unreadable productCost becomes 0 and is stored as the order product's
                        // cost.
                        decimal.TryParse(dic["productCost"]?.ToString(), out decimal productCost);
                        // When the chosen cost currency differs from the contract's, the order
                        // takes that currency and a rate of the currency's Rate divided by the
                        // contract's Rate, e.g. 0.5 / 2 gives 0.25. The same values are written
                        // again for each Type 3 row.
                        if (model.CostCurrencyId != contract.CurrencyId)
                        {
                            order.CostCurrencyId = model.CostCurrencyId;
                            order.CostCurrencyRate = costCurrency.Rate / contract.Rate;
                            await _orderService.UpdateAsync(order);
                        }
                        orderProduct.ProductCost = productCost;
                        await _orderProductService.UpdateAsync(orderProduct);
                    }


                }
            }
            // The order total is recomputed once, after every row's cost is stored, so it includes
            // all the new costs.
            if(model.Type == 3)
            {
                await _orderService.CalculateOrderTotalAsync(order.Id);
            }

            // Without a completion date the stock is booked but the purchase stays Committed, so
            // it can be received again.
            if (!string.IsNullOrWhiteSpace(model.CompletedDate))
            {
                if (purchase.PurchaseStatus == PurchaseStatus.Committed)
                {
                    // ToUniversalTime treats a parsed date of unspecified kind as local time.
                    // Setting Completed makes any later CompletedPurchase call fail the Committed
                    // check.
                    purchase.CompletionDateUtc = parsedDate.ToUniversalTime();
                    purchase.PurchaseStatus = PurchaseStatus.Completed;
                    await _purchaseService.UpdateAsync(purchase);
                }
            }
            return Success();
        }



    }
}
