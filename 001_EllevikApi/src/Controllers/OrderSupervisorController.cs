/*
 * Serves a supervisor's order list as JSON. Its one GET action asks the order service for orders
 * filtered by status. It then enriches each order by looking up its product category and, through
 * its contract, the user whose real name is reported as supervisor. The four services arrive
 * through the constructor and are only read afterwards.
 */
using Microsoft.AspNetCore.Mvc;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Orders;
using Ellevik.Services.Products;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework;
using Microsoft.AspNetCore.Authorization;
using Ellevik.Services.Contracts;
using Ellevik.Services.Orders;
using Ellevik.Services.Account;

namespace Ellevik.Api.Controllers
{
    /// <summary>
    /// 监督员视图
    /// </summary>
    [Route("api/orders/[controller]")]
    public class OrderSupervisorController : BaseAuthorizeController
    {
        private readonly IProductCategoryService _productCategoryService;
        private readonly IContractService _contractService;
        private readonly IOrderService _orderService;
        private readonly IUserinfoService _userinfoService;

        public OrderSupervisorController(IProductCategoryService productCategoryService, IContractService contractService, IOrderService orderService, IUserinfoService userinfoService)
        {
            _productCategoryService = productCategoryService;
            _contractService = contractService;
            _orderService = orderService;
            _userinfoService = userinfoService;
        }

        /// <summary>
        /// 订单列表
        /// type为3时查询状态为70的订单
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetList")]
        public async Task<IActionResult> GetListAsync(int type = 0)
        {
            // For any type other than 3, the filter stays a one-element array holding 0, the
            // default int value; type 3 swaps it for status 70.
            var arry = new int[1];

            //type为3时查询状态为70的订单
            if (type == 3)
                arry = [70];
            // Page index 0 with a page size of int.MaxValue asks for every matching order in one
            // page, newest first; the outer await yields the sequence that SelectAwait projects.
            var result = await (await _orderService.GetPagedListAsync(
                orderStatuss: arry,
                pageIndex: 0,
                pageSize: int.MaxValue,
                sortType: SortType.CreatedOnDesc)).SelectAwait(async (m) =>
                {
                    var pc = await _productCategoryService.GetEntityByIdAsync(m.ProductCategoryId);
                    // The contract is loaded only to read its UserinfoId, which then selects the
                    // user record, so each order costs three awaited lookups run one after
                    // another.
                    var userinfo = await _userinfoService.GetUserinfoByIdAsync(
                                    await _contractService.GetEntityByIdAsync(m.ContractId).GetAsync(c => c.UserinfoId));

                    // These property names become the JSON keys, so renaming one, such as
                    // prodectcategoryName, changes what clients read.
                    return new
                    {
                        gid = m.Gid,
                        orderNo = m.OrderNo,
                        prodectcategoryName = pc.Name,
                        createTime = m.CreatedUtc.UtcDateTimeToString(),

                        plannedTime = m.SupervisorPlannedCompletionDateUtc.UtcDateTimeToString(),
                        completionTime = m.CompletionDateUtc.UtcDateTimeToString(),

                        supervisor = userinfo.Realname
                    };
                }).ToListAsync();

            return Json(result);
        }
    }
}
