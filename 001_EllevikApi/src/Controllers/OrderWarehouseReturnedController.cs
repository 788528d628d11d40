/*
 * Handles battery allocation for an order's products. The two GET actions return the table layout
 * and the rows of the order's products, and the POST action books the allocation. The POST first
 * checks every submitted row and finds its battery without writing anything. A second pass then
 * lowers each row's sales quantity and stocks the battery into the repair-to-packaging warehouse.
 * Last, it sets the order status, recalculates the order and contract totals and writes a contract
 * log entry.
 */
using Ellevik.Api.Factories;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Products;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Warehouses;
using Ellevik.Services.Contracts;
using Ellevik.Services.Orders;
using Ellevik.Services.Warehouses;
using Microsoft.AspNetCore.Mvc;
using System.Text.Json;
using Ellevik.Api.Framework;
using Ellevik.Services.Products;
using System.Linq;

namespace Ellevik.Api.Controllers
{
    /// <summary>
    /// 出库单订单配件
    /// </summary>
    [Route("api/orders/warehousereturned")]
    public class OrderWarehouseReturnedController : BaseAuthorizeController
    {
        private readonly IOrderService _orderService;
        private readonly IOrderProductService _orderProductService;
        private readonly IOrderProductRecordService _orderProductRecordService;
        private readonly IWarehouseProductService _warehouseProductService;
        private readonly IContractService _contractService;
        private readonly IContractLogService _contractLogService;
        private readonly IProductService _productService;

        private readonly IProductDisplayFieldFactory _productDisplayFieldFactory;

        public OrderWarehouseReturnedController(
            IOrderService orderService,
            IOrderProductService orderProductService,
            IOrderProductRecordService orderProductRecordService,
            IWarehouseProductService warehouseProductService,
            IContractService contractService,
            IContractLogService contractLogService,
            IProductService productService,
            IProductDisplayFieldFactory productDisplayFieldFactory)
        {
            _orderService = orderService;
            _orderProductService = orderProductService;
            _orderProductRecordService = orderProductRecordService;
            _warehouseProductService = warehouseProductService;
            _contractService = contractService;
            _contractLogService = contractLogService;
            _productService = productService;
            _productDisplayFieldFactory = productDisplayFieldFactory;
        }

        #region 列表
        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre(string orderGid)
        {
            // The order is looked up by the GUID parsed from the query string. If no order is
            // found, the action returns NotFound.
            var order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if (order == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            // Returns only the column options, keyed by the order's product category and the
            // OrderWarehouseReturned display type. The row data comes from GetList.
            var tableOptionsModel = await _productDisplayFieldFactory.PrepareTableOptionsModelForWarehouseReturnedAsync(order.ProductCategoryId, ProductDisplayFieldType.OrderWarehouseReturned);
            return Json(tableOptionsModel);
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string orderGid)
        {
            var order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if (order == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            var productDisplayFieldPagedListModel = new ProductDisplayFieldPagedListModel
            {
                Page = 1,
                ProductCategoryId = order.ProductCategoryId,
                OrderId = order.Id,
            };
            // Offset 0 with int.MaxValue as the page size loads every product of the order as one
            // page, which matches Page = 1 above.
            var orderProducts = await _orderProductService.GetPagedListAsync(order.Id, 0, int.MaxValue, false, true);
            var productDisplayFieldPagedListModelForOrderProduct = await _productDisplayFieldFactory.PrepareProductDisplayFieldPagedListModelForWarehouseReturnedAsync(productDisplayFieldPagedListModel, orderProducts, ProductDisplayFieldType.OrderWarehouseReturned);
            return Json(productDisplayFieldPagedListModelForOrderProduct);
        }

        #endregion

        #region 配用

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] ProductDisplayFieldPagedListModel model)
        {
            // The body carries the numeric order id, unlike the GET actions, which take a GUID
            // string.
            var order = await _orderService.GetEntityByIdAsync(model.OrderId);

            if (order == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            // Allocation may only start from these two statuses; any other status is rejected
            // before anything is read or written.
            if (order.OrderStatus != OrderStatus.CompletedProductionCollectingAndAwaitingProductAllocation && order.OrderStatus != OrderStatus.PartiallyShippedGoods)
            {
                return Error(ResponseCode.InternalServerError, "当前订单状态不能发起配用");
            }
            // Every stock booking below goes to this same warehouse id.
            int warehouseId = 1;

            // Round-tripping DataSource through Newtonsoft JSON turns each row into a string-keyed
            // dictionary. Each row needs "id" and "quantity" keys, or the indexer throws.
            List<Dictionary<string, object>> dicList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(Newtonsoft.Json.JsonConvert.SerializeObject(model.DataSource));

            int totoalQuantity = 0;

            // Keying by order product id lets each submitted id be checked against this order's
            // own products. ToDictionary throws if two products share an id.
            var orderProducts = (await _orderProductService.GetPagedListAsync(order.Id, 0, int.MaxValue, false, true))
                .ToDictionary(p => p.Id);
            // Filled during the checking pass and read during the booking pass, so the booking
            // pass never looks up a product itself.
            var batteries = new Dictionary<int, Product>();

            foreach (var dic in dicList)
            {
                // A missing or non-numeric quantity parses to 0, so the row is skipped here.
                int.TryParse(dic["quantity"].ToString(), out int quantity);

                if (quantity != 0)
                {
                    // An id that is not a number, or that belongs to another order, rejects the
                    // whole request before any write.
                    if (!int.TryParse(dic["id"].ToString(), out int itemId) || !orderProducts.TryGetValue(itemId, out var stored))
                    {
                        return Error(ResponseCode.InternalServerError, "订单商品不属于当前订单");
                    }

                    // The unshipped quantity is the stored one, as the list shows it.
                    if (quantity > stored.SalesQuantity - stored.ShippedQuantity)
                    {
                        // For example, with SalesQuantity 10 and ShippedQuantity 4 at most 6 may
                        // be allocated, so 7 is rejected.
                        return Error(ResponseCode.InternalServerError, "配用数量不能超过未发货数量");
                    }

                    // The battery of every row to book is found before any row is changed.
                    if (quantity > 0)
                    {
                        // The "upbattery" record of the order product holds the product number of
                        // the battery to stock. If there is no such record, the lookup gets a null
                        // number.
                        var opr = (await _orderProductRecordService.GetPagedListAsync(itemId, 0, int.MaxValue, false, false)).ToList();

                        var upbatteryProductNo = opr.Find((opr) => opr.Key.Equals("upbattery"))?.Value;

                        var product = await _productService.GetProductByProductNoAsync(upbatteryProductNo);
                        if (product == null)
                        {
                            return Error(ResponseCode.InternalServerError, $"配用待包装电池不存在，编号：{upbatteryProductNo}");
                        }
                        // If two rows share an id, the later row's battery is kept.
                        batteries[itemId] = product;
                    }

                    // The total feeds both the zero check below and the log message.
                    totoalQuantity += quantity;
                }

            }
            if (totoalQuantity == 0)
            {
                // For example, when every row has quantity 0 the request fails here and nothing
                // has been changed.
                return Error(ResponseCode.InternalServerError, "配用数量不能必须大于零");
            }

            foreach (var dic in dicList)
            {
                int orderProductId = int.Parse(dic["id"].ToString());
                // Each order product is read again from the service before it is updated, instead
                // of using the copy from the checking pass.
                var orderProduct = await _orderProductService.GetEntityByIdAsync(orderProductId);
                int.TryParse(dic["quantity"].ToString(), out int quantity);

                if (quantity > 0)
                {
                    //调整订单商品销售数量

                    orderProduct.SalesQuantity = orderProduct.SalesQuantity - quantity;

                    // For example, a row with SalesQuantity 10 and quantity 3 is saved with
                    // SalesQuantity 7.
                    await _orderProductService.UpdateAsync(orderProduct);

                    // A battery is present for every row that gets here, because the checking pass
                    // stored one for each positive quantity.
                    var product = batteries[orderProductId];

                    //待包装仓库入库
                    await _warehouseProductService.InStockAsync(
                        WarehouseType.RepairToPackaging,
                        warehouseOperationType: WarehouseOperationType.AllocateRepair,
                        warehouseId: warehouseId,
                        productId: product.Id,
                        quantity: quantity,
                        order.OrderNo,
                        description: $"{order.OrderNo}订单商品配用"
                        );
                }
            }

            //订单状态调整为待发货
            if (order.OrderStatus == OrderStatus.CompletedProductionCollectingAndAwaitingProductAllocation || order.OrderStatus == OrderStatus.PartiallyShippedGoods)
            {
                // PartiallyShippedGoods is also set back to the awaiting-allocation status.
                order.OrderStatus = OrderStatus.CompletedProductionCollectingAndAwaitingProductAllocation;
                await _orderService.UpdateAsync(order);

                // Totals are recalculated after the sales quantities have changed, first for the
                // order and then for its contract.
                await _orderService.CalculateOrderTotalAsync(order.Id);

                await _contractService.CalculateTotalMoneyAsync(order.ContractId);
            }

            // The log records the summed quantity of all submitted rows under the current user's
            // id.
            _contractLogService.Information(order.ContractId, CurrentUserinfo.Id, $"{order.OrderNo}订单完成电池配用操作，共配用{totoalQuantity}只");

            return Success();
        }
        #endregion
    }
}
