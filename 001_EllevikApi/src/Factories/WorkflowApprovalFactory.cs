/*
 * Starts multi-step approvals and applies their outcome to the approved entity.
 * ApprovalWorkflowAsync stores a WorkflowApproval and one WorkflowApprovalUser row per predefined
 * step. PostAuditAsync records one step's decision, then either activates the next step or, at the
 * last step or on status id 30, marks the approval finished. When it finishes, PostAuditAsync
 * updates the entity that EntityId points to, chosen by WorkflowId: contracts with their orders
 * and customer products for 1, an order for 2, a freight forwarder's logistics records for 3, and
 * a customer brand link for 8. PrepareWorkflowApprovalModelAsync fills the submit form with the
 * workflow's field HTML and the currency list. ApprovalWorkflowAsync has to run before any
 * PostAuditAsync on its steps.
 */
using Ellevik.Api.Models.Workflows;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Services.Auth;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Orders;
using Ellevik.Services.Shipments;
using Ellevik.Services.Workflows;
using System;
using System.Threading.Tasks;
using System.Linq;

namespace Ellevik.Api.Factories
{
    public partial class WorkflowApprovalFactory : IWorkflowApprovalFactory
    {
        #region Fields

        private readonly IAuthService _authService;
        private readonly ICurrencyService _currencyService;
        private readonly IWorkflowApprovalService _workflowApprovalService;
        private readonly IWorkflowPredefinedApprovalService _workflowPredefinedApprovalService;
        private readonly IWorkflowApprovalUserService _workflowApprovalUserService;
        private readonly IUserinfoService _userinfoService;
        private readonly IOrderService _orderService;
        private readonly IOrderProductService _orderProductService;
        private readonly IContractService _contractService;
        private readonly IContractLogService _contractLogService;
        private readonly IFreightForwarderService _freightForwarderService;
        private readonly ICustomerBrandService _customerBrandService;
        private readonly ICustomerProductService _customerProductService;
        private readonly ILogisticsService _logisticsService;
        /// <summary>
        /// Only the current store's Id is read from it; it decides whether steps 1 and 8 get a
        /// department-based approver.
        /// </summary>
        private readonly IStoreContext _storeContext;
        /// <summary>
        /// Supplies the HTML for the workflow's custom fields on the submit form.
        /// </summary>
        private readonly IWorkflowAttributeFactory _workflowAttributeFactory;

        #endregion

        #region Ctor

        public WorkflowApprovalFactory(IAuthService authService,
            ICurrencyService currencyService,
            IWorkflowApprovalService workflowApprovalService,
            IWorkflowPredefinedApprovalService workflowPredefinedApprovalService,
            IWorkflowApprovalUserService workflowApprovalUserService,
            IUserinfoService userinfoService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            IContractService contractService,
            IContractLogService contractLogService,
            IFreightForwarderService freightForwarderService,
            ICustomerBrandService customerBrandService,
            ICustomerProductService customerProductService,
            ILogisticsService logisticsService,
            IStoreContext storeContext,
            IWorkflowAttributeFactory workflowAttributeFactory)
        {
            _authService = authService;
            _currencyService = currencyService;
            _workflowApprovalService = workflowApprovalService;
            _workflowPredefinedApprovalService = workflowPredefinedApprovalService;
            _workflowApprovalUserService = workflowApprovalUserService;
            _userinfoService = userinfoService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _contractService = contractService;
            _contractLogService = contractLogService;
            _freightForwarderService = freightForwarderService;
            _customerBrandService = customerBrandService;
            _customerProductService = customerProductService;
            _logisticsService = logisticsService;
            _storeContext = storeContext;
            _workflowAttributeFactory = workflowAttributeFactory;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null model is replaced by a new one; workflow must not be null.
        /// </summary>
        public virtual async Task<WorkflowApprovalModel> PrepareWorkflowApprovalModelAsync(WorkflowApprovalModel model,
            Workflow workflow)
        {
            if (model == null)
            {
                model = new WorkflowApprovalModel();
            }

            model.WorkflowId = workflow.Id;
            model.WorkflowName = workflow.Title;
            // fromFilter keeps its default, so required fields are rendered as required.
            model.WorkflowAttributeHtml = await _workflowAttributeFactory.GetWorkflowAttributeHtmlAsync(workflow.Id);
            model.CurrencyList = await _currencyService.GetCurrencyListAsync();
            return model;
        }

        /// <summary>
        /// Always returns true. For workflow 8, assoData carries the brand id that PostAuditAsync
        /// parses when the approval passes.
        /// </summary>
        public virtual async Task<bool> ApprovalWorkflowAsync(int userinfoId,
            int workflowId,
            string title,
            string description,
            int entityId,
            string targetUrl,
            string assoData = "")
        {
            var store = _storeContext.GetCurrentStore();

            var workflowApproval = new WorkflowApproval
            {
                UserinfoId = userinfoId,
                WorkflowId = workflowId,
                Title = title,
                Description = description,
                EntityId = entityId,
                TargetUrl = targetUrl,
                AssoData = assoData
            };

            // The step rows below take workflowApproval.Id, so the approval is inserted before
            // them.
            await _workflowApprovalService.InsertAsync(workflowApproval);

            var workflowPredefinedApprovals = await _workflowPredefinedApprovalService.GetListAsync(workflowId);

            // Steps are numbered 1, 2, 3, … in the order GetListAsync returns the predefined
            // approvals. PostAuditAsync finds the next step by StepNumber + 1, so the numbers stay
            // consecutive. Example: 3 predefined approvals give steps 1, 2 and 3.
            var stepNumber = 1;

            foreach (var workflowPredefinedApproval in workflowPredefinedApprovals)
            {
                var userinfoId2 = workflowPredefinedApproval.UserinfoId;

                // Only positions 1 and 8 in the list are overridden; step 8 exists only when at
                // least 8 approvals are predefined.
                if ((stepNumber == 1) ||
                    (stepNumber == 8))
                {
                    // In the store with Id 1, the approver comes from the submitter's DeptId: 6
                    // gives user 54, 8 gives user 9, and any other gives 72. Example: a submitter
                    // in DeptId 8 has user 9 at step 1. Other stores keep the predefined user.
                    if (store.Id == 1)
                    {
                        var userinfo = await _userinfoService.GetUserinfoByIdAsync(userinfoId);

                        userinfoId2 = userinfo.DeptId switch
                        {
                            6 => 54,
                            8 => 9,
                            _ => 72,
                        };
                    }
                }

                // Only step 1 starts active, and PostAuditAsync activates each later step in turn.
                // Every step starts Pending and unread.
                var workflowApprovalUser = new WorkflowApprovalUser
                {
                    WorkflowApprovalId = workflowApproval.Id,
                    UserinfoId = userinfoId2,
                    StepNumber = stepNumber,
                    WorkflowAuditStatus = WorkflowAuditStatus.Pending,
                    Read = false,
                    Active = stepNumber == 1
                };

                await _workflowApprovalUserService.InsertAsync(workflowApprovalUser);

                stepNumber++;
            }

            return true;
        }

        public virtual async Task<bool> PostAuditAsync(AuditModel model, WorkflowApprovalUser workflowApprovalUser)
        {
            // The current user is only written into contract log entries in workflow 1.
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();

            // The posted status id is stored on the step as it is, with the audit time stamped in
            // UTC.
            workflowApprovalUser.WorkflowAuditStatus = (WorkflowAuditStatus)model.WorkflowAuditStatusId;
            workflowApprovalUser.AuditRemark = model.AuditRemark;
            workflowApprovalUser.AuditTimeOnUtc = DateTime.UtcNow;

            // The step is saved before the next step is looked up, so its decision stays recorded
            // whichever branch follows.
            await _workflowApprovalUserService.UpdateAsync(workflowApprovalUser);

            var workflowApproval = await _workflowApprovalService.GetEntityByIdAsync(workflowApprovalUser.WorkflowApprovalId);

            var nextStepNumber = workflowApprovalUser.StepNumber + 1;

            // Searches all step rows of this approval for StepNumber + 1.
            var nextApprovalUser = (await _workflowApprovalUserService.GetListAsync(workflowApprovalUser.WorkflowApprovalId)).ToList()
                .Find(m => m.StepNumber == nextStepNumber);

            // The approval ends at the last step, or at any step when the status id is 30. Passed
            // is true only for id 20. Example: step 2 of 3 with id 20 activates step 3; step 3
            // with id 20 finishes with Passed true; step 1 with id 30 finishes with Passed false,
            // and steps 2 and 3 stay inactive.
            if ((nextApprovalUser == null) ||
                (model.WorkflowAuditStatusId == 30))
            {
                workflowApproval.Passed = model.WorkflowAuditStatusId == 20;
                workflowApproval.Finished = true;

                // The approval is saved as finished before the entity updates, so later early
                // returns leave it finished.
                await _workflowApprovalService.UpdateAsync(workflowApproval);

                if (workflowApproval.WorkflowId == 1)
                {
                    #region 合同、订单
                    // In workflow 1, EntityId is a contract id.
                    var contract = await _contractService.GetEntityByIdAsync(workflowApproval.EntityId);

                    // Loaded once for the contract's customer and shared by every order in the
                    // loop below.
                    var customerProducts = (await _customerProductService.GetListByCustomerIdAsync(contract.CustomerId)).ToList();

                    // Only a contract still Auditing is changed, and its orders and customer products
                    // follow it only in that case.
                    if ((contract != null) &&
                        (contract.ContractStatus == ContractStatus.Auditing))
                    {
                        contract.ContractStatus = workflowApproval.Passed ? ContractStatus.Approved : ContractStatus.Draft;
                        await _contractService.UpdateAsync(contract);

                        // Logs one of two fixed messages, for pass or for reject, under the
                        // current user.
                        _contractLogService.Information(contract.Id, currentUserinfo.Id, workflowApproval.Passed ? "合同审核通过" : "合同审核驳回");

                        var orderList = (await _orderService.GetListByContractIdAsync(contract.Id)).ToList();

                        // Only the contract's orders still Submitted move: to Executing on pass, or back to
                        // Enquiry on reject.
                        foreach (var order1 in orderList.FindAll(m => (m.OrderStatus == OrderStatus.Submitted)))
                        {
                            // Each order is loaded again by id before its status is changed.
                            var order = await _orderService.GetEntityByIdAsync(order1.Id);
                            order.OrderStatus = workflowApproval.Passed ? OrderStatus.Executing : OrderStatus.Enquiry;
                            await _orderService.UpdateAsync(order);

                            if (workflowApproval.Passed)
                            {
                                // On pass, customer products for the ordered products that are
                                // still OnAudit become Approved. Products in any other status are left as
                                // they are.
                                var orderProductList = await _orderProductService.GetListByOrderIdAsync(order.Id);

                                foreach (var orderProduct in orderProductList)
                                {
                                    // The first customer product with the same ProductId is the
                                    // one checked.
                                    var customerProduct = customerProducts.Find(cp => (cp.ProductId == orderProduct.ProductId));
                                    if ((customerProduct != null) &&
                                        (customerProduct.CustomerProductStatus == CustomerProductStatus.OnAudit))
                                    {
                                        customerProduct.CustomerProductStatus = CustomerProductStatus.Approved;
                                        await _customerProductService.UpdateAsync(customerProduct);
                                    }
                                }
                            }

                            // One log entry per changed order, ending with its OrderNo.
                            _contractLogService.Information(contract.Id, currentUserinfo.Id, workflowApproval.Passed ? ("订单审核通过，订单号：" + order.OrderNo) : ("订单审核驳回，订单号：" + order.OrderNo));
                        }
                    }
                    #endregion
                }
                else if (workflowApproval.WorkflowId == 2)
                {
                    #region 订单
                    // In workflow 2, EntityId is an order id. Its OrderStatusId becomes 40 on pass
                    // or 10 on reject; a missing order is skipped.
                    var order = await _orderService.GetEntityByIdAsync(workflowApproval.EntityId);

                    if (order != null)
                    {
                        order.OrderStatusId = workflowApproval.Passed ? 40 : 10;
                        await _orderService.UpdateAsync(order);
                    }
                    #endregion
                }
                else if (workflowApproval.WorkflowId == 3)
                {
                    #region 物流报关清关流
                    // In workflow 3, EntityId is a freight forwarder id. Its logistics records in
                    // WorkflowSubmit become WorkflowAllow on pass or 草稿 on reject.
                    var freightForwarder = await _freightForwarderService.GetEntityByIdAsync(workflowApproval.EntityId);

                    // Only records in WorkflowSubmit are requested for this forwarder, and the
                    // check below again leaves any other status as it is.
                    var logisticsList = (await _logisticsService.GetListByClearingStatusAsync(freightForwarder.Id, LogisticsClearingStatus.WorkflowSubmit)).ToList();

                    foreach (var logistics in logisticsList)
                    {
                        if (logistics.LogisticsClearingStatus == LogisticsClearingStatus.WorkflowSubmit)
                        {
                            logistics.LogisticsClearingStatus = workflowApproval.Passed ? LogisticsClearingStatus.WorkflowAllow : LogisticsClearingStatus.草稿;
                            await _logisticsService.UpdateAsync(logistics);
                        }
                    }
                    #endregion
                }
                else if (workflowApproval.WorkflowId == 8 && workflowApproval.Passed)
                {
                    #region 客户提交新品牌的审批流程
                    // Workflow 8 acts only on pass. EntityId is a customer id and AssoData the
                    // brand id. TryParse leaves 0 when AssoData is empty or not a number, and the
                    // method then returns false. It also returns false when the customer already
                    // has that brand, so no duplicate link is added. Example: AssoData "12" links
                    // brand 12 once. In both false cases the approval is already saved as
                    // finished.
                    var customerId = workflowApproval.EntityId;
                    int.TryParse(workflowApproval.AssoData, out int brandId);

                    if (brandId == 0)
                        return false;

                    var customerBrands = (await _customerBrandService.GetListAsync(customerId)).ToList();

                    if (customerBrands.Find(cb => cb.BrandId == brandId) != null)
                        return false;

                    var customerBrand = new CustomerBrand
                    {
                        CustomerId = customerId,
                        BrandId = brandId
                    };

                    await _customerBrandService.InsertAsync(customerBrand);
                    #endregion
                }
            }
            else
            {
                // The next step is reloaded by id and only its Active flag changes; the approval
                // stays unfinished until a later step ends it.
                var nextWorkflowApprovalUser = await _workflowApprovalUserService.GetEntityByIdAsync(nextApprovalUser.Id);
                nextWorkflowApprovalUser.Active = true;
                await _workflowApprovalUserService.UpdateAsync(nextWorkflowApprovalUser);
            }

            // True for every path except the two workflow 8 early returns, including finished
            // approvals whose WorkflowId matches none of the branches.
            return true;
        }

        #endregion
    }
}
