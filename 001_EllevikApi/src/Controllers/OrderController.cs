/*
 * Serves the order endpoints for a signed-in user: a single order or a creation form, creating and
 * editing orders under a contract, deleting, paged listing, detail and overview views, approval,
 * and copying product lines from another order. Orders are found by GUID string, while contracts
 * are found by GUID or through the order's ContractId. Most response models are built and saved by
 * the order, contract, workflow and display-field factories rather than in this class. Create and
 * edit share one rule: a contract may hold only one order per product category, with the category
 * resolved from the model's SystemName. Listing narrows the query by subordinate users, product
 * category, a permission check and a numeric type before calling the paged order query.
 */
using Ellevik.Api.Factories;
using Ellevik.Api.Factories.Contracts;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models;
using Ellevik.Api.Models.Account;
using Ellevik.Api.Models.Common;
using Ellevik.Api.Models.Contracts;
using Ellevik.Api.Models.Orders;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Core;
using Ellevik.Core.Domain.Orders;
using Ellevik.Services.Account;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Localization;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Security;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Products;
using Ellevik.Api.Factories.Finance;
using Ellevik.Api.Framework.Models;
using Ellevik.Services.Media;
using Ellevik.Api.Models.Media;

namespace Ellevik.Api.Controllers
{
    [Route("api/orders/order")]
    public class OrderController : BaseAuthorizeController
    {
        private readonly IContractService _contractService;
        private readonly ICustomerService _customerService;
        private readonly IDeptService _deptService;        
        private readonly IOrderService _orderService;
        private readonly IOrderProductService _orderProductService;        
        private readonly ISupplierService _supplierService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly ILocalizationService _localizationService;
        private readonly IPermissionService _permissionService;
        private readonly IOrderModelFactory _orderModelFactory;
        private readonly IContractModelFactory _contractModelFactory;
        private readonly IWorkflowApprovalFactory _workflowApprovalFactory;
        private readonly IProductDisplayFieldFactory _productDisplayFieldFactory;

        public OrderController(IContractService contractService,
            ICustomerService customerService,
            IDeptService deptService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            ISupplierService supplierService,
            IProductCategoryService productCategoryService,
            ILocalizationService localizationService,
            IPermissionService permissionService,            
            IOrderModelFactory orderModelFactory,
            IContractModelFactory contractModelFactory,
            IWorkflowApprovalFactory workflowApprovalFactory,
            IProductDisplayFieldFactory productDisplayFieldFactory)
        {
            _contractService = contractService;
            _customerService = customerService;
            _deptService = deptService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _supplierService = supplierService;
            _productCategoryService = productCategoryService;
            _localizationService = localizationService;
            _permissionService = permissionService;
            _orderModelFactory = orderModelFactory;
            _contractModelFactory = contractModelFactory;
            _workflowApprovalFactory = workflowApprovalFactory;
            _productDisplayFieldFactory = productDisplayFieldFactory;
        }


        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid, string contractGid = "")
        {
            var order = await _orderService.GetOrderByGuidAsync(gid.ToGuid());
            // A missing order is accepted only when gid is the word "create" in any letter case;
            // any other unknown gid is answered with NotFound.
            if (order == null && !gid.ToLower().Equals("create"))
                return await ErrorAsync(ResponseCode.NotFound, "products.product.Name");

            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            // When there is no order, a contract found from contractGid is required so the form
            // can be built for it. When the order exists, the contract lookup result is not
            // checked.
            if (order == null && contract == null)
                return await ErrorAsync(ResponseCode.NotFound, "contracts.contract.Name");

            var model = new OrderModel();
            // The factory receives the raw contractGid string together with the order, which is
            // null in the create case.
            model = await _orderModelFactory.PrepareOrderModelAsync(contractGid, model, order);

            
            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] OrderModel model)
        {
            var contract = await _contractService.GetContractByGuidAsync(model.ContractGid.ToGuid());
            if (contract == null)
                return await ErrorAsync(ResponseCode.NotFound);

            // The category is resolved from the posted SystemName and compared with every order
            // already on the contract. Example: a contract with orders in categories 3 and 7
            // rejects a new order whose SystemName resolves to category 7.
            var pc = await _productCategoryService.GetProductCategoryBySystemNameAsync(model.SystemName);
            var orders = (await _orderService.GetListByContractIdAsync(contract.Id)).ToList();
            if (orders.Find(o => o.ProductCategoryId == pc.Id) != null)
                return await ErrorAsync(ResponseCode.InternalServerError, "同一业务类型，相同生产地或外采购订单不能重复添加");

            // Saving is delegated to the factory in Create mode; the response carries the
            // ContractGid from the model the factory returns.
            model = await _orderModelFactory.PostOrderModelAsync(model, SubmitMethod.Create);
            return Success(new ResponseResult<string>(model.ContractGid));
        }

        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromBody] OrderModel model)
        {
            var order = await _orderService.GetOrderByGuidAsync(gid.ToGuid());
            if (order == null)
                return await ErrorAsync(ResponseCode.NotFound, "orders.Product.Name");

            var pc = await _productCategoryService.GetProductCategoryBySystemNameAsync(model.SystemName);           

            if(model.SelfProduced)
            {
                var supplier = await _supplierService.GetSupplierByGuidAsync(model.SupplierGid.ToGuid());
                var supplierId = supplier.Id;
            }
           

            // The contract is taken from the stored order, not from the posted model.
            var orders = (await _orderService.GetListByContractIdAsync(order.ContractId)).ToList();
            
            // Same one-order-per-category rule as creation, but the order being edited is excluded
            // by Id, so saving it with its own category is not counted as a duplicate.
            if (orders.Find(o => o.ProductCategoryId == pc.Id && o.Id != order.Id) != null)
                return await ErrorAsync(ResponseCode.NotFound, "同一业务类型，相同生产地或外采购订单不能重复添加");
           
            // The posted model is saved by the factory in Edit mode; the order loaded above is
            // used only for the checks.
            model = await _orderModelFactory.PostOrderModelAsync(model, SubmitMethod.Edit);
            
            return Success(new ResponseResult<string>(model.ContractGid));
        }

        [HttpDelete("{gid}")]
        public async Task<IActionResult> Delete(string gid)
        {
            var order = await _orderService.GetOrderByGuidAsync(gid.ToGuid());
            if (order == null) 
                return await ErrorAsync(ResponseCode.NotFound);           

            await _orderService.DeleteAsync(order);

            return Success();
        }


        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre(string type = "0")
        {
            // The string "all" maps to status 0; any other value must parse as an integer, or
            // int.Parse throws. The number is cast to OrderStatus to fetch the localized panel
            // title, so "all" shows the title of status 0.
            var orderStatusId = type.Equals("all")? 0: int.Parse(type);

            var model = new OrderListPreModel()
            {
                PanelHeadTitle = await _localizationService.GetLocalizedEnumAsync((OrderStatus)orderStatusId),
                OrderStatusId = orderStatusId
            };

            model = await _orderModelFactory.PrepareOrderListPreModelAsync(model);
            return Json(model);
        }


        [HttpGet("list")]
        public async Task<IActionResult> GetList(int type = 0, string s = "", int salesId = 0, string customerGid = "", string searchText = "", int page = 1, int pageSize = 0, string filterStr="")
        {
            // The result of this permission check is applied further down to restrict the product
            // categories.
            var newenergyPurchaseAccess = await _permissionService.AuthorizeAsync("order_newenergy_purchase");

            var model = new OrderPagedListModel()
            {
                Page = page,
                PageSize = pageSize                
            };

            // The sales filter defaults to the subordinate ids returned for the current user. A
            // salesId narrows it to that single user only when it is the caller or appears in that
            // list; otherwise salesId is ignored. Example: subordinates {4, 9} with salesId 9
            // gives {9}, while salesId 12 keeps {4, 9}.
            int[] userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo);
            if (salesId > 0 && (salesId == CurrentUserinfo.Id || userinfoIds.Contains(salesId)))
            {
                userinfoIds = new int[] { salesId };
            }

            // A null array means no category filter, which is what an empty s or a SystemName with
            // no match leaves in place.
            int[] productCategoryIds = null;
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
            if (productCategory != null)
            {
                productCategoryIds = new int[] { productCategory.Id };
            }

            // Users holding the permission, other than the user whose Id is 1, are limited to the
            // fixed set of three category ids. If s also names a category, that category is kept
            // only when it is in the set; otherwise the filter becomes {0}. Example: s resolving
            // to 14 gives {14}, and s resolving to 20 gives {0}.
            if(newenergyPurchaseAccess && CurrentUserinfo.Id != 1)
            {                
                productCategoryIds = new int[] {5, 14, 34 };
                if (productCategory != null)
                {
                    productCategoryIds = productCategoryIds.Contains(productCategory.Id) ? new int[] { productCategory.Id } : new int[] { 0 };
                }
            }

            int[] orderStatusId = null;
            // Type 1 replaces the user filter with the caller alone, overriding salesId. Types 2
            // to 5 keep the user filter chosen above and set a list of raw status values. Any
            // other type, including the default 0, leaves the status filter null.
            switch (type)
            {
                case 1:
                    //按个人查找
                    userinfoIds = new int[] { CurrentUserinfo.Id };
                    break;
                case 2:  
                    //未下单
                    orderStatusId = new int[] { 10 };
                    break;
                case 3:
                    //审批                    
                    orderStatusId = new int[] { 20, 30 };
                    break;
                case 4:
                    //在执行
                    orderStatusId = new int[] { 40, 41, 50, 51, 60, 61, 70, 71 };                    
                    break;
                case 5:
                    //历史订单
                    orderStatusId = new int[] { 80 };                  
                    break;                
            }

            // customerId stays 0 when customerGid is empty or matches no customer, and that 0 is
            // what the paged query receives.
            var customerId = 0; 
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
            if(customer != null)
            {
                customerId = customer.Id;
            }
            // PageIndex is read from the model that was built from page and pageSize.
            var result = await _orderService.GetPagedListAsync(userinfoIds, productCategoryIds, orderStatusId, customerId, searchText, filterStr, model.PageIndex, model.PageSize);
            model = await _orderModelFactory.PrepareOrderPagedListModelAsync(model, result);
            return Json(model);
        }

        [HttpGet("detail/{gid}")]
        public async Task<IActionResult> GetDetail(string gid)
        {
            // This permission is checked before the order lookup, and its result is only copied
            // into the response as ViewOverView.
            var exnewenergyPurchaseAccess = await _permissionService.AuthorizeAsync("purchase_externalnewenergy");

            var order = await _orderService.GetOrderByGuidAsync(gid.ToGuid());
            if (order == null)
                return Error(ResponseCode.NotFound, "对象不存在");
            
            var orderModel = await _orderModelFactory.PrepareOrderDetailModelAsync(new OrderDetailModel(), order);
            bool contractAccess = await _permissionService.AuthorizeAsync("contract_list");

            orderModel.ViewerContract = contractAccess;
            orderModel.ViewOverView = exnewenergyPurchaseAccess;

            // The warehouse-returned section is shown when the status lies in the inclusive range
            // from 订单待执行 to FullyShippedGoods, comparing the enum's underlying values.
            orderModel.DisplayWarehouseReturned = order.OrderStatus >= OrderStatus.订单待执行 && order.OrderStatus <= OrderStatus.FullyShippedGoods;

            return Json(orderModel);
        }


        [HttpGet("contractorder/{contractGid}")]
        public async Task<IActionResult> GetContractOrder(string contractGid)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
                return Error(ResponseCode.NotFound, "该合同信息不存在或已删除");

            // The confirm-overview action is offered only while the contract is in Approved
            // status.
            var displayConfirmOverview = contract.ContractStatus == ContractStatus.Approved;

            var model = new
            {
                DisplayConfirmOverview = displayConfirmOverview,
                DataList = await _contractModelFactory.PrepareContractOrderModelListAsync(contract)
            };


            return Json(model);
        }

        //TableOptions
        [HttpGet("overviewpre")]
        public async Task<IActionResult> GetOverviewPre(string orderGid)
        {
            var order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());            
            if (order == null)
                return await ErrorAsync(ResponseCode.NotFound);
            // The contract is loaded through the order's ContractId, and its Gid is sent in the
            // "N" format: 32 digits with no hyphens.
            var contract = await _contractService.GetEntityByIdAsync(order.ContractId);

            var productCategoryId = order?.ProductCategoryId ?? 0;
            var model = new
            {
                ContractGid = contract.Gid.ToString("N"),
                ContractNo = contract.ContractNo,
                TableOptions = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(productCategoryId, ProductDisplayFieldType.报价风采模块, true, true, false, false, contract.ContractStatus >= ContractStatus.ExecutingOrder)
            };

            return Json(model);
        }


        [HttpGet("overview/{orderGid}")]
        public async Task<IActionResult> GetOverview(string orderGid)
        {
            var order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if (order == null)
                return await ErrorAsync(ResponseCode.NotFound);            

            // Unlike the detail view, no permission flags are added here; the factory builds the
            // whole model from the order.
            var model = await _orderModelFactory.PrepareOrderOverviewModelAsync(new OrderOverviewModel(), order);

            return Json(model);
        }




        [HttpGet("Approval")]
        public async Task<IActionResult> Approval(string orderGuid)
        {
            var order = await _orderService.GetOrderByGuidAsync(orderGuid.ToGuid());
            if (order == null)
                return Error(ResponseCode.NotFound, "对象不存在");

            // The workflow type is cast to int and passed as the process id. The comment text and
            // a relative detail link built from the order's N-format Gid go to the workflow
            // factory along with the order id.
            var processguideId = (int)Ellevik.Core.Domain.Workflows.WorkflowType.报价风采审批;
            var comment = $"订单号：{order.OrderNo}，订单信息审批。";

            var remarks = $"order/detail?guid={order.Gid.ToString("N")}";
            await _workflowApprovalFactory.ApprovalWorkflowAsync(CurrentUserinfo.Id, processguideId, "", comment,order.Id, remarks);


            // The status moves to 订单待执行 only after the workflow call completes; if that call
            // throws, the order is not updated.
            order.OrderStatus = OrderStatus.订单待执行;
            await _orderService.UpdateAsync(order);


            return Success();
        }


        [HttpGet("copy")]
        public async Task<IActionResult> CopyOrder(string orderGid,string copyOrderNo)
        {
            var order = await _orderService.GetOrderByGuidAsync(orderGid.ToGuid());
            if(order == null)
                return Error(ResponseCode.NotFound, "对象不存在");

            var copyOrder = await _orderService.GetOrderByOrderNoAsync(copyOrderNo);
            if(copyOrder == null)
                return Error(ResponseCode.NotFound, "复制订单信息不存在");            

            var orderContract = await _contractService.GetEntityByIdAsync(order.ContractId);            
            var copyOrderContract = await _contractService.GetEntityByIdAsync(copyOrder.ContractId);
            // The target order and the source order must belong to contracts of the same customer,
            // and they must share a product category.
            if (orderContract.CustomerId != copyOrderContract.CustomerId)
                return Error(ResponseCode.NotFound, "只能复制相同客户信息下面的订单");

            if(order.ProductCategoryId != copyOrder.ProductCategoryId)
                return Error(ResponseCode.NotFound, "复制订单业务类型不一致");


            // The target's lines are read once, before the loop, and the list is not updated as
            // lines are copied.
            var orderProductList = (await _orderProductService.GetListByOrderIdAsync(order.Id)).ToList();
            var copyOrderProducts = await _orderProductService.GetListByOrderIdAsync(copyOrder.Id);

            foreach (var copyOrderProduct in copyOrderProducts)
            {
                // Copying only adds lines. A source line is copied only when the target has no
                // line with the same ProductId, so existing target lines are neither replaced nor
                // removed.
                var orderProduct = orderProductList.Find(op => op.ProductId == copyOrderProduct.ProductId);
                if(orderProduct == null)
                {
                    await _orderModelFactory.CopyOrderProductAsync(order.Id, copyOrderProduct.Id);
                }
            }


            // After all copies, the order total is recalculated first, followed by the total for
            // the order's contract.
            await _orderService.CalculateOrderTotalAsync(order.Id);
            await _contractService.CalculateTotalMoneyAsync(order.ContractId);

            return Success();
        }

    }
}
