/*
 * Runs one-off corrective operations on contracts, orders and shipments, chosen by the OperateType
 * code in the posted model. Post sends codes 1–3 to contract actions keyed by contract number or
 * batch, 11–13 to order actions keyed by order number, and 21–23 to moving a shipment back to an
 * earlier status, while any other code fails with an empty message. Each private handler looks up
 * its record and returns a success flag with a message. Its writes are separate service calls,
 * with no transaction around them in this class. A failed handler becomes an InternalServerError
 * response that carries its message, and a successful one returns a bare Success.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.PM;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Purchases;
using Ellevik.Services.Shipments;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Common
{
    /// <summary>
    /// 异常处理控制器类
    /// </summary>
    [Route("api/common/operationexchandler")]
    public class OperationExcHandlerController : BaseAuthorizeController
    {
        /// <summary>
        /// Services and factories are injected once, and each handler uses only the few it needs.
        /// </summary>
        private readonly IContractService _contractService;
        private readonly IContractLogService _contractLogService;
        private readonly ICustomerMonthlyRecordService _customerMonthlyRecordService;
        private readonly IOrderService _orderService;
        private readonly IOrderProductService _orderProductService;
        private readonly IProductService _productService;
        private readonly  ILogisticsService _logisticsService;
        private readonly IPurchaseService _purchaseService;
        private readonly Ellevik.Services.PM.IProductionService _productionService;
        private readonly Ellevik.Services.Reports.IYearMonthStatService _yearMonthStatService;
        private readonly Ellevik.Api.Factories.IOrderProductModelFactory _orderProductModelFactory;
        private readonly Ellevik.Api.Factories.Purchases.IPurchaseFactory _purchaseFactory;
        public OperationExcHandlerController(IContractService contractService,
            IContractLogService contractLogService,
            ICustomerMonthlyRecordService customerMonthlyRecordService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            IProductService productService,
             ILogisticsService logisticsService,
            IPurchaseService purchaseService,
            Ellevik.Services.PM.IProductionService productionService,
            Ellevik.Services.Reports.IYearMonthStatService yearMonthStatService,

            Ellevik.Api.Factories.IOrderProductModelFactory orderProductModelFactory,
            Ellevik.Api.Factories.Purchases.IPurchaseFactory purchaseFactory)
        {
            _contractService = contractService;
            _contractLogService = contractLogService;
            _customerMonthlyRecordService = customerMonthlyRecordService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _productService = productService;
            _logisticsService = logisticsService;
            _purchaseService = purchaseService;
            _productionService = productionService;
            _yearMonthStatService = yearMonthStatService;

            _orderProductModelFactory = orderProductModelFactory;
            _purchaseFactory = purchaseFactory;

        }

        /// <summary>
        /// 后端异常处理
        /// <code> OperateType 操作类型
        /// 合同相关：
        /// 1.合同退回到新增状态
        /// 2.合同退回到未单结
        /// 3.合同重新计算费用和提成
        /// 
        /// 订单相关
        /// 11.更新订单中商品订单信息中新增的字段
        /// 12.刷新订单商品成本
        /// 13.刷新订单金额及合同总金额
        /// 
        /// 物流相关
        /// 21.发货退回到待安排
        /// 22.发货退回装柜信息录入
        /// 23.发货退回提单录入
        /// </code>
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] OperationExcHandlerModel model)
        {
            (bool success, string message) = model.OperateType switch
            {
                1 => await ContractBackAsync(model.ContractNoOrBatch),
                2 => await BackCompletedContractAsync(model.ContractNoOrBatch),
                3 => await CalculateCompletedContractAsync(model.ContractNoOrBatch),

                11 => await RefreshOrderProductFieldAsync(model.OrderNo),
                12 => await RefreshOrderProductAsync(model.OrderNo),
                13 => await CalculateOrderAsync(model.OrderNo),

                21 => await LogisticsBackAsync(model.LogisticsNo, LogisticsStatus.WaitingForCollectGoods, "待安排"),
                22 => await LogisticsBackAsync(model.LogisticsNo, LogisticsStatus.WaitingForLoading, "待装柜"),
                23 => await LogisticsBackAsync(model.LogisticsNo, LogisticsStatus.WaitingForBillOfLadingGen, "提单录入"),
                _ => (false, "")
            };

            // An unknown OperateType hits the default arm and returns (false, ""), so it arrives
            // here as an error with an empty message.
            if (!success)
            {
                return await ErrorAsync(ResponseCode.InternalServerError, message);
            }
            // The handler's success message is dropped, and the client only receives Success().
            return Success();
        }

        #region 合同相关

        /// <summary>
        /// 合同退回到新增状态
        /// </summary>
        private async Task<(bool success, string message)> ContractBackAsync(string contractNoOrBatch)
        {
            // The contract number is tried first and the batch only when that finds nothing, so a
            // value that is one contract's number and another's batch resolves to the number
            // match.
            var contract = await _contractService.GetContractByContractNoAsync(contractNoOrBatch);
            if (contract is null)
            {
                contract = await _contractService.GetContractByContractBatchAsync(contractNoOrBatch);
            }
            if (contract is null)
            {
                return (false, "合同信息不存在");
            }
            // Each update is saved by its own call, so a failure inside the loop leaves the
            // contract Draft with only the earlier orders reset.
            contract.ContractStatus = ContractStatus.Draft;
            await _contractService.UpdateAsync(contract);

            // Each order of the contract goes back to Enquiry, and its purchase and production
            // lists are fetched by order id and deleted as whole lists; a contract with no orders
            // still succeeds after its own reset.
            var orders = await _orderService.GetListByContractIdAsync(contract.Id);
            foreach (var order in orders)
            {
                order.OrderStatus = Core.Domain.Orders.OrderStatus.Enquiry;
                await _orderService.UpdateAsync(order);

                var purchases = await _purchaseService.GetListAsync(order.Id);
                await _purchaseService.DeleteAsync(purchases);

                var productions = await _productionService.GetListAsync(order.Id);
                await _productionService.DeleteAsync(productions);
            }
            return (true, "合同订单已成功退回");
        }

        /// <summary>
        /// 合同退回到未结清
        /// </summary>
        private async Task<(bool success, string message)> BackCompletedContractAsync(string contractNoOrBatch)
        {
            // Same lookup order as the return to Draft: contract number first, then batch.
            var contract = await _contractService.GetContractByContractNoAsync(contractNoOrBatch);
            if (contract is null)
            {
                contract = await _contractService.GetContractByContractBatchAsync(contractNoOrBatch);
            }
            if (contract is null)
            {
                return (false, "合同信息不存在");
            }
            // Only the contract status changes; unlike the return to Draft, its orders, purchases
            // and productions are left as they are.
            contract.ContractStatus = ContractStatus.ExecutingOrder;
            await _contractService.UpdateAsync(contract);

            return (true, "合同已退回到未结清");
        }

        /// <summary>
        /// 合同重新计算费用和提成
        /// </summary>
        private async Task<(bool success, string message)> CalculateCompletedContractAsync(string contractNoOrBatch)
        {
            // No status check comes before the recalculation, so it runs on a contract in any
            // status once the number or batch lookup finds it.
            var contract = await _contractService.GetContractByContractNoAsync(contractNoOrBatch);
            if (contract is null)
            {
                contract = await _contractService.GetContractByContractBatchAsync(contractNoOrBatch);
            }
            if (contract is null)
            {
                return (false, "合同信息不存在");
            }

            //订单利润及费用计算
            await _contractService.CalculateOrderMoneyAsync(contract.Id);

            //合同单结
            await _contractService.CompletedContractAsync(contract.Id, false);

            return (true, "重新计算费用提成完成");
        }

        #endregion 合同相关

        #region  订单相关

        /// <summary>
        /// 创建订单采购任务
        /// </summary>
        private async Task<(bool success, string message)> CreateOrderPurchase(string orderNo)
        {
            var order = await _orderService.GetOrderByOrderNoAsync(orderNo);
            if (order is null)
            {
                return (false, "订单信息不存在");
            }
            await _purchaseFactory.CreatePurchaseAsync(order);

            return (true, "订单采购任务生成成功");
        }

        /// <summary>
        /// 更新订单商品中因功能扩展新增的字段信息
        /// </summary>
        private async Task<(bool success, string message)> RefreshOrderProductFieldAsync(string orderNo)
        {
            var order = await _orderService.GetOrderByOrderNoAsync(orderNo);
            if (order is null)
            {
                return (false, "订单信息不存在");
            }
            // Each order product is saved again through the service with its product id, one
            // awaited call at a time; an order without products still reports success.
            var orderProducts = await _orderProductService.GetListByOrderIdAsync(order.Id);
            foreach (var orderProduct in orderProducts)
            {
                await _orderProductService.TraverseSaveOrderProductRecordAsync(orderProduct.Id, orderProduct.ProductId);
            }
            return (true, "订单字段刷新成功");
        }

        /// <summary>
        /// 刷新订单商品成本
        /// </summary>
        private async Task<(bool success, string message)> RefreshOrderProductAsync(string orderNo)
        {
            var order = await _orderService.GetOrderByOrderNoAsync(orderNo);
            if (order is null)
            {
                return (false, "订单信息不存在");
            }
            var orderProducts = await _orderProductService.GetListByOrderIdAsync(order.Id);
            foreach (var orderProduct in orderProducts)
            {
                // The order and product Gids are formatted with "N", which gives 32 hex digits
                // without hyphens, and both entities are loaded by id once per product.
                var model = new Api.Models.Orders.OrderProductModel
                {
                    OrderGid = (await _orderService.GetEntityByIdAsync(orderProduct.OrderId)).Gid.ToString("N"),
                    ProductGid = (await _productService.GetEntityByIdAsync(orderProduct.ProductId)).Gid.ToString("N"),
                };

                // The factory fills the rest of the model from the stored order product before the
                // model is posted back.
                model = await _orderProductModelFactory.PrepareOrderProductModelAsync(model, orderProduct);
                // Posting as Edit sends the rebuilt model through the same path as an edit, which
                // recomputes the stored cost.
                await _orderProductModelFactory.PostOrderProductModelAsync(model, Framework.SubmitMethod.Edit);
            }

            return (true, "订单成本刷新成功");
        }

        /// <summary>
        /// 重新计算订单金额及合同总金额
        /// </summary>
        private async Task<(bool success, string message)> CalculateOrderAsync(string orderNo)
        {
            var order = await _orderService.GetOrderByOrderNoAsync(orderNo);
            if (order is null)
            {
                return (false, "订单信息不存在");
            }
            //订单金额统计
            await _orderService.CalculateOrderTotalAsync(order.Id);

            //合同金额统计
            await _contractService.CalculateTotalMoneyAsync(order.ContractId);

            // Both recalculations run one after the other, first the order and then its contract
            // through order.ContractId, and success is reported once both calls return.
            return (true, "订单金额成本及合同金额计算成功");
        }

        #endregion

        #region 物流相关
        /// <summary>
        /// 物流退回
        /// </summary>
        /// <param name="logisticsNo"></param>
        /// <param name="logisticsStatus">目标物流状态</param>
        /// <returns></returns>
        private async Task<(bool success, string message)> LogisticsBackAsync(string logisticsNo,
            LogisticsStatus logisticsStatus, string logisticsStatusText)
        {
            // logisticsStatusText is used only in the log entry and the reply; the status change
            // itself uses the enum value.
            var logistics = await _logisticsService.GetLogisticsByNoAsync(logisticsNo);
            if (logistics is null)
            {
                return (false, "发货单信息不存在");
            }
            // Only a backward move is allowed: the stored status id must be strictly above the
            // target's numeric value, so asking for the current status or a later one is refused.
            if (logistics.LogisticsStatusId <= (int)logisticsStatus)
            {
                return (false, "发货单信息当前状态不能操作");
            }
            // Shipments whose contract is Completed cannot be moved back.
            var contract = await _contractService.GetEntityByIdAsync(logistics.ContractId);
            if (contract.ContractStatus==ContractStatus.Completed)
            {
                return (false, "合同已完成，操作拒绝");
            }
            // The loading date is read before the update and later chooses the year and month
            // whose customer record is recalculated.
            var loadingDate = logistics.LoadingDate;
            logistics.LogisticsStatus = logisticsStatus;
            await _logisticsService.UpdateAsync(logistics);
            //更新统计报表
            if ((int)logisticsStatus <=30)
            {
                await _yearMonthStatService.CalculateStatByShippedAsync(logistics);
            }
            // A shipment without a loading date skips the customer monthly record; otherwise, a
            // loading date in year Y and month M recalculates Y, M for the contract's customer.
            if (loadingDate is not null)
            {
                await _customerMonthlyRecordService.CalculateStatAsync(loadingDate.Value.Year, loadingDate.Value.Month, contract.CustomerId);
            }
            // After all the writes, a contract log entry records the current user, the shipment
            // number and the target status text.
            _contractLogService.Information(contract.Id, CurrentUserinfo.Id, $"异常处理：发货单号【{logisticsNo}】退回到{logisticsStatusText}");
            return (true, "发货单成功退回到" + logisticsStatusText);
        }
        #endregion
    }
}
