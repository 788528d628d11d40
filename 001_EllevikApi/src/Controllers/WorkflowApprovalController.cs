/*
 * Serves the HTTP endpoints for workflow approvals: submitting a request, listing requests,
 * showing one request with its approver timeline, cancelling it, and recording a payment that
 * counts as an approval step. Post creates a WorkflowApproval and one WorkflowApprovalUser row per
 * predefined approver, numbered from step 1, with only step 1 active. The list, detail, cancel and
 * payment endpoints then read and update those rows. Records are found by numeric id when created
 * and by their Gid string afterward. Each listed row triggers its own awaited lookups of the
 * workflow title and user name.
 */
using Ellevik.Api.Factories.Finance;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Account;
using Ellevik.Api.Models.Finance;
using Ellevik.Api.Models.Workflows;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Workflows;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers
{
    /// <summary>
    /// Every action is routed under api/workflows/workflow/approval. CurrentUserinfo, Permissions
    /// and the Json, Error and Success helpers come from BaseAuthorizeController.
    /// </summary>
    [Route("api/workflows/workflow/approval")]
    public class WorkflowApprovalController : BaseAuthorizeController
    {
        /// <summary>
        /// These dependencies are assigned once in the constructor and, being readonly, are never
        /// replaced afterward.
        /// </summary>
        private readonly IUserinfoService _userinfoService;
        private readonly IWorkflowService _workflowService;
        private readonly IWorkflowApprovalService _workflowApprovalService;
        private readonly Ellevik.Services.Workflows.IWorkflowPredefinedApprovalService _workflowPredefinedApprovalService;
        private readonly Ellevik.Services.Workflows.IWorkflowApprovalUserService _workflowApprovalUserService;
        private readonly IContractService _contractService;
        private readonly IContractLogService _contractLogService;
        private readonly IDeptService _deptService;
        private readonly Ellevik.Services.Common.ICurrencyService _currencyService;
        /// <summary>
        /// Builds the request form for Get and records audit decisions in PostCurrentAccount.
        /// </summary>
        private readonly Ellevik.Api.Factories.IWorkflowApprovalFactory _workflowApprovalFactory;
        /// <summary>
        /// Stores custom attribute values in Post and produces the name/value pairs shown by
        /// GetDetail.
        /// </summary>
        private readonly Ellevik.Api.Factories.IWorkflowAttributeFactory _workflowAttributeFactory;
        /// <summary>
        /// Fills and saves the current-account (payment) model used by GetCurrentAccount and
        /// PostCurrentAccount.
        /// </summary>
        private readonly Ellevik.Api.Factories.Finance.ICurrentAccountModelFactory _currentAccountFactory;

        /// <summary>
        /// Stores each dependency unchanged; no work happens here.
        /// </summary>
        public WorkflowApprovalController(IUserinfoService userinfoService,
            IWorkflowService workflowService,
            IWorkflowApprovalService workflowApprovalService,
            Ellevik.Services.Workflows.IWorkflowPredefinedApprovalService workflowPredefinedApprovalService,
            Ellevik.Services.Workflows.IWorkflowApprovalUserService workflowApprovalUserService,
            IContractService contractService,
            IContractLogService contractLogService,
            IDeptService deptService,
            Ellevik.Services.Common.ICurrencyService currencyService,
            Ellevik.Api.Factories.IWorkflowApprovalFactory workflowApprovalFactory,
            Ellevik.Api.Factories.IWorkflowAttributeFactory workflowAttributeFactory,
            Ellevik.Api.Factories.Finance.ICurrentAccountModelFactory currentAccountFactory)
        {
            _userinfoService = userinfoService;
            _workflowService = workflowService;
            _workflowApprovalService = workflowApprovalService;
            _workflowPredefinedApprovalService = workflowPredefinedApprovalService;
            _workflowApprovalUserService = workflowApprovalUserService;
            _contractService = contractService;
            _contractLogService = contractLogService;
            _deptService = deptService;
            _currencyService = currencyService;
            _workflowApprovalFactory = workflowApprovalFactory;
            _workflowAttributeFactory = workflowAttributeFactory;
            _currentAccountFactory = currentAccountFactory;
        }

        /// <summary>
        /// Returns a request form for a workflow type. It passes null in place of an existing
        /// approval, so the factory prepares the model from the workflow record. An unknown
        /// workflowId gives NotFound.
        /// </summary>
        [HttpGet("Get")]
        public async Task<IActionResult> Get(int workflowId)
        {
            Workflow workflow = await _workflowService.GetEntityByIdAsync(workflowId);
            if (workflow is null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            WorkflowApprovalModel model = await _workflowApprovalFactory.PrepareWorkflowApprovalModelAsync(null, workflow);

            return Json(model);
        }

        [HttpPost("Post")]
        public async Task<IActionResult> Post(WorkflowApprovalModel model)
        {
            // A null Money is accepted, and only a supplied amount of zero or less is rejected.
            // For example, 0 or -5 fails, while null or 10 continues.
            if (model.Money is not null && model.Money <= decimal.Zero)
            {
                return Error(ResponseCode.InternalServerError, "付款总额必须大于零");
            }

            var entity = model.ToEntity<WorkflowApproval>();
            // The submitter is always the signed-in user, whatever the posted model contains.
            entity.UserinfoId = CurrentUserinfo.Id;
            // The attribute values and approver rows below use entity.Id, so they must run after
            // this insert.
            await _workflowApprovalService.InsertAsync(entity);

            // Custom attribute values are keyed by both the workflow id and the new approval id.
            await _workflowAttributeFactory.InsertOrUpdateAttributeAsync(entity.WorkflowId, entity.Id, model.AttributeValues);

            // Approvers are taken from the workflow's predefined list in the order the service
            // returns them. An empty list creates the approval with no approver rows.
            var predefinedApprovals = await _workflowPredefinedApprovalService.GetListAsync(model.WorkflowId.Value);
            // Step numbers start at 1 and rise by one per predefined approver.
            int stepNumber = 1;
            foreach (var predefinedApproval in predefinedApprovals)
            {
                WorkflowApprovalUser workflowApprovalUser = new WorkflowApprovalUser();
                workflowApprovalUser.WorkflowApprovalId = entity.Id;
                workflowApprovalUser.UserinfoId = predefinedApproval.UserinfoId;
                workflowApprovalUser.StepNumber = stepNumber;
                workflowApprovalUser.WorkflowAuditStatus = WorkflowAuditStatus.Pending;
                workflowApprovalUser.Read = false;
                // Only step 1 starts active. For example, three predefined approvers become steps
                // 1, 2 and 3 with Active set to true, false and false. Nothing in this method
                // activates the later steps.
                workflowApprovalUser.Active = stepNumber == 1;
                await _workflowApprovalUserService.InsertAsync(workflowApprovalUser);
                stepNumber++;
            }

            return Success();
        }

        /// <summary>
        /// When type is 1, GetPagedListAsync is called with the status filter and the current
        /// user's id. Any other type calls GetPageListByUserinfoIdAsync, which takes no status
        /// filter.
        /// </summary>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(int type, int salesId = 0, int workflowStatusId = 0, string searchText = "", int page = 1, int pageSize = 0)
        {
            // The queries read model.PageIndex and model.PageSize rather than the raw arguments,
            // so any conversion of the requested page happens inside the paged-list model.
            WorkflowApprovalPagedListModel model = new() { Page = page, PageSize = pageSize };
            IPagedList<WorkflowApproval> workflowApprovalList;
            if (type == 1)
            {
                workflowApprovalList = await _workflowApprovalService.GetPagedListAsync(CurrentUserinfo.Id, workflowStatusId, searchText, model.PageIndex, model.PageSize);
            }
            else
            {
                workflowApprovalList = await _workflowApprovalService.GetPageListByUserinfoIdAsync(CurrentUserinfo.Id, searchText, model.PageIndex, model.PageSize);
            }
            // Each row is a dictionary with lower-camel keys. Every row costs two extra awaited
            // lookups, one for the workflow title and one for the submitter's name.
            var dataList = new List<Dictionary<string, object>>();
            foreach (var workflowApproval in workflowApprovalList)
            {
                var dataItem = new Dictionary<string, object>()
                {
                    { "gid", workflowApproval.Gid.ToString("N") },
                    { "workflowTitle", (await _workflowService.GetEntityByIdAsync(workflowApproval.WorkflowId)).Title  },
                    { "title", workflowApproval.Title },
                    { "realname", (await _userinfoService.GetUserinfoByIdAsync(workflowApproval.UserinfoId)).Realname },
                    { "approvalStatusText", ApprovalStatusText2(workflowApproval.Canceled, workflowApproval.Finished, workflowApproval.Passed) },
                    { "updatedTime", workflowApproval.ModifiedUtc.ToLocalTime() },
                    { "createdTime",workflowApproval.CreatedUtc.ToLocalTime() },
                };
                dataList.Add(dataItem);
            }
            model.DataSource = dataList;
            // The rows and the paged result are both handed to the model, which is returned as
            // JSON.
            model.LoadPagedList(workflowApprovalList);

            return Json(model);
        }

        [HttpGet("GetWorkflowList")]
        public async Task<IActionResult> GetWorkflowList()
        {
            // Only Id and Title of each workflow are sent, enough to pick a workflow type.
            var data = (await _workflowService.GetListAsync()).Select(w => new { w.Id, w.Title });
            return Json(data);
        }

        /// <summary>
        /// 我的审核
        /// 待我审核，已被驳回，已通过
        /// </summary>
        /// <param name="workflowStatusId"></param>
        /// <param name="searchText"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [HttpGet("GetMyApproval")]
        public async Task<IActionResult> GetMyApproval(int workflowStatusId = 0, string searchText = "", int page = 1, int pageSize = 0)
        {
            WorkflowApprovalPagedListModel model = new() { Page = page, PageSize = pageSize };
            // The list is filtered by the caller's own id by default.
            int searchAuditUserinfoId = CurrentUserinfo.Id;
            // If the "workflow" module permission has ViewListAccess, the auditor id passed to the
            // service becomes 0 instead of the caller's id. With no such permission entry, or
            // without that flag, the caller's id stays.
            var workflowPermission = Permissions.Find(m => m.ModuleSystemName == "workflow");
            if (workflowPermission != null && workflowPermission.ViewListAccess)
            {
                searchAuditUserinfoId = 0;
            }

            var workflowApprovalUserList = await _workflowApprovalUserService.GetPageListByUserinfoIdAsync(searchAuditUserinfoId, workflowStatusId, false, searchText, model.PageIndex, model.PageSize);
            var dataList = new List<Dictionary<string, object>>();
            foreach (var workflowApprovalUser in workflowApprovalUserList)
            {
                // Each page item is an approver row, so its parent approval is loaded separately
                // to get the title, submitter and dates.
                var workflowApproval = await _workflowApprovalService.GetEntityByIdAsync(workflowApprovalUser.WorkflowApprovalId);
                // Keys here are PascalCase, unlike GetList. The status comes from the approver
                // row's Read flag and audit status, not from the approval's Passed flag.
                var dataItem = new Dictionary<string, object>()
                {
                    { "Gid", workflowApproval.Gid.ToString("N") },
                    { "Title", (await _workflowService.GetEntityByIdAsync(workflowApproval.WorkflowId)).Title },
                    { "Description", workflowApproval.Title },
                    { "Realname", (await _userinfoService.GetUserinfoByIdAsync(workflowApproval.UserinfoId)).Realname },
                    { "ApprovalStatusText", ApprovalStatusText(workflowApproval.Canceled,workflowApprovalUser.Read, workflowApprovalUser.WorkflowAuditStatus) },
                    { "UpdatedTime", HtmlExtensions.UtcDateTimeToString(workflowApproval.ModifiedUtc, true, "-") },
                    { "CreatedTime", HtmlExtensions.UtcDateTimeToString(workflowApproval.CreatedUtc, true, "-") },
                };
                dataList.Add(dataItem);
            }

            model.DataSource = dataList;
            model.LoadPagedList(workflowApprovalUserList);

            return Json(model);
        }


        [HttpGet("detail/{workflowApprovalGid}")]
        public async Task<IActionResult> GetDetail(string workflowApprovalGid)
        {
            // The Gid string from the route is converted with ToGuid before the lookup.
            var workflowApproval = await _workflowApprovalService.GetWorkflowApprovalByGuidAsync(workflowApprovalGid.ToGuid());

            var workflowApprovalUserList = await _workflowApprovalUserService.GetListAsync(workflowApproval.Id);

            // This finds the current user's first unread approver row. Opening the detail marks
            // that row read and stamps the UTC read time, so on later loads its status text shows
            // the audit status instead of the unread text.
            var actionApprovalUser = workflowApprovalUserList.ToList().Find(m => m.Read == false && m.UserinfoId == CurrentUserinfo.Id);
            if (actionApprovalUser != null)
            {
                // The row is re-fetched by id, and that fetched instance is what gets updated.
                var actionApprovalUser0 = await _workflowApprovalUserService.GetEntityByIdAsync(actionApprovalUser.Id);
                actionApprovalUser0.Read = true;
                actionApprovalUser0.ReadTimeOnUtc = DateTime.UtcNow;
                await _workflowApprovalUserService.UpdateAsync(actionApprovalUser0);
            }

            // Fields are built in a fixed order: type, applicant, department, then the payment
            // total if there is one, then the custom attributes.
            var fields = new List<PageDetailModel>();
            fields.Add(new PageDetailModel
            {
                Name = "申请类型",
                Value = (await _workflowService.GetEntityByIdAsync(workflowApproval.WorkflowId)).Title,
                FieldType = "text"
            });
            fields.Add(new PageDetailModel
            {
                Name = "申请人",
                Value = (await _userinfoService.GetUserinfoByIdAsync(workflowApproval.UserinfoId)).Realname,
                FieldType = "text"
            });
            fields.Add(new PageDetailModel
            {
                Name = "所属部门",
                Value = await _deptService.GetDeptNameAsync((await _userinfoService.GetUserinfoByIdAsync(workflowApproval.UserinfoId)).DeptId),
                FieldType = "text"
            });

            // Only a positive amount adds the payment row. Its value is the currency code, a space
            // and the amount. For example, code USD with 150.00 gives "USD 150.00". A null
            // currency lookup leaves the code empty, giving " 150.00".
            if (workflowApproval.Money > decimal.Zero)
            {
                fields.Add(new PageDetailModel
                {
                    Name = "付款总额",
                    Value = (await _currencyService.GetCurrencyByIdAsync(workflowApproval.CurrencyId))?.CurrencyCode + " " + workflowApproval.Money,
                    FieldType = "money"
                });
            }

            // Each custom attribute becomes a text field, with the key as its name and the value
            // converted with ToString.
            var attValues = await _workflowAttributeFactory.GetWorkflowAttributeForDetailAsync(workflowApproval.WorkflowId, workflowApproval.Id);
            foreach (var keyValuePair in attValues)
            {
                fields.Add(new PageDetailModel
                {
                    Name = keyValuePair.Key,
                    Value = keyValuePair.Value.ToString(),
                    FieldType = "text"
                });
            }


            // Each approver row becomes a timeline entry in the order GetListAsync returns. Read
            // and audit times are converted to local time, and cancellation of the whole approval
            // overrides each entry's status text.
            var approvalUserList = await workflowApprovalUserList.SelectAwait(async wau =>
            {
                WorkflowFlowApprovalUserModel approvalUser = new WorkflowFlowApprovalUserModel();
                approvalUser.WorkflowApprovalUserId = wau.Id;
                approvalUser.FlowType = "审批人";
                approvalUser.Realname = (await _userinfoService.GetUserinfoByIdAsync(wau.UserinfoId)).Realname;
                approvalUser.DeptName = await _deptService.GetDeptNameAsync((await _userinfoService.GetUserinfoByIdAsync(wau.UserinfoId)).DeptId);
                approvalUser.PhotoUrl = await _userinfoService.GetUserinfoPhotoUrlAsync(wau.UserinfoId);
                approvalUser.Read = wau.Read;
                approvalUser.ReadTime = wau.ReadTimeOnUtc?.ToLocalTime();
                // The audit status is sent as the enum name found from the stored status id.
                approvalUser.WorkflowAuditStatus = EnumUti.GetName<WorkflowAuditStatus>(wau.WorkflowAuditStatusId);
                approvalUser.ApprovalStatusText = ApprovalStatusText(workflowApproval.Canceled, wau.Read, wau.WorkflowAuditStatus);
                approvalUser.AuditRemark = wau.AuditRemark.ToPlaceHolderString();
                approvalUser.AuditTime = wau.AuditTimeOnUtc?.ToLocalTime();
                return approvalUser;
            }).ToListAsync();

            // The submitter is inserted at index 0 with id 0 and the creation time. The timeline
            // therefore reads submitter, then approvers, then an optional end marker.
            var startUser = new WorkflowFlowApprovalUserModel();
            startUser.WorkflowApprovalUserId = 0;
            startUser.FlowType = "发起人";
            startUser.Realname = (await _userinfoService.GetUserinfoByIdAsync(workflowApproval.UserinfoId)).Realname;
            startUser.ReadTime = workflowApproval.CreatedUtc.ToLocalTime();
            startUser.ApprovalStatusText = "";
            approvalUserList.Insert(0, startUser);
            // A finished approval gets a final entry with id -1. Its label depends on whether the
            // approval was cancelled or completed normally.
            if (workflowApproval.Finished)
            {
                approvalUserList.Add(new WorkflowFlowApprovalUserModel()
                {
                    WorkflowApprovalUserId = -1,
                    FlowType = workflowApproval.Canceled ? "已取消" : "已完结"
                });
            }
            // ActionCancel is true only for the submitter of an approval that is neither cancelled
            // nor finished. The WorkflowApproval flag is true whenever the viewer is the
            // submitter.
            return Json(new
            {
                Gid = workflowApproval.Gid.ToString("N"),
                Title = (await _workflowService.GetEntityByIdAsync(workflowApproval.WorkflowId)).Title,
                Realname = (await _userinfoService.GetUserinfoByIdAsync(workflowApproval.UserinfoId)).Realname, //发起人
                Photo = await _userinfoService.GetUserinfoPhotoUrlAsync(workflowApproval.UserinfoId),
                Fields = fields,
                workflowApproval.TargetUrl,
                workflowApproval.Canceled,
                workflowApproval.Finished,
                ActionCancel = !workflowApproval.Canceled && !workflowApproval.Finished && workflowApproval.UserinfoId == CurrentUserinfo.Id,
                Approval = approvalUserList,
                RepresentBody = $"{workflowApproval.Title}；{workflowApproval.Description}",
                WorkflowApproval = workflowApproval.UserinfoId == CurrentUserinfo.Id
            });
        }


        /// <summary>
        /// 取消工作流&合同同步
        /// </summary>
        [HttpGet("cancel/{workflowApprovalGid}")]
        public async Task<IActionResult> Cancel(string workflowApprovalGid)
        {
            var workflowApproval = await _workflowApprovalService.GetWorkflowApprovalByGuidAsync(workflowApprovalGid.ToGuid());
            // Only the submitter may cancel. Anyone else gets an error response and nothing is
            // changed.
            if (workflowApproval.UserinfoId != CurrentUserinfo.Id)
            {
                return Error(ResponseCode.InternalServerError, "没有权限");
            }
            // Both flags are set. ApprovalStatusText2 checks Finished before Canceled, so the list
            // shows the revoked text, and GetDetail adds its end marker.
            workflowApproval.Canceled = true;
            workflowApproval.Finished = true;
            await _workflowApprovalService.UpdateAsync(workflowApproval);

            // When WorkflowId is 1, EntityId is read as a contract id. Only a contract still in
            // Auditing is moved through AuditingNoPassAsync and gets a log entry; contracts in any
            // other status are left as they are.
            if (workflowApproval.WorkflowId == 1)
            {
                var contract = await _contractService.GetEntityByIdAsync(workflowApproval.EntityId);
                if (contract is not null && contract.ContractStatus == ContractStatus.Auditing)
                {
                    await _contractService.AuditingNoPassAsync(contract.Id);
                    _contractLogService.Information(contract.Id, CurrentUserinfo.Id, "撤回合同审批");
                }
            }

            return Success();
        }

        [HttpGet("GetCurrentAccount")]
        public async Task<IActionResult> GetCurrentAccount(int workflowApprovalUserId, string workflowApprovalGuid)
        {
            // Checks run in order: a missing approval gives NotFound, then an ended or cancelled
            // one is refused, then a non-positive amount is refused.
            var workflowApproval = await _workflowApprovalService.GetWorkflowApprovalByGuidAsync(workflowApprovalGuid.ToGuid());
            if (workflowApproval == null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            else if (workflowApproval.Finished || workflowApproval.Canceled)
            {
                return Error(ResponseCode.InternalServerError, "审批流程已结束");
            }
            else if (workflowApproval.Money <= decimal.Zero)
            {
                return Error(ResponseCode.InternalServerError, "支出金额必须大于零");
            }

            var model = new CurrentAccountModel();
            // The model is marked as not income before the factory fills it. The approval's Money
            // then overwrites whatever amount the factory set.
            model.IsAccountIncome = false;
            model = await _currentAccountFactory.PrepareCurrentAccountModelAsync(model, null);
            model.Money = workflowApproval.Money;

            return Json(model);
        }

        [HttpPost("PostCurrentAccount")]
        public async Task<IActionResult> PostCurrentAccount(int workflowApprovalUserId, CurrentAccountModel model)
        {
            // The approver row must exist and belong to the caller before anything is posted.
            var workflowApprovalUser = await _workflowApprovalUserService.GetEntityByIdAsync(workflowApprovalUserId);
            if (workflowApprovalUser is null)
            {
                return Error(ResponseCode.NotFound, "对象不存在");
            }
            if (workflowApprovalUser.UserinfoId != CurrentUserinfo.Id)
            {
                return Error(ResponseCode.InternalServerError, "没有权限");
            }
            else if (!await _currentAccountFactory.PostCurrentAccountModelAsync(model))
            {
                return Error(ResponseCode.InternalServerError, "");
            }

            // The payment is recorded as a Passed decision on this approver row, with a fixed
            // remark.
            var auditModel = new AuditModel
            {
                WorkflowApprovalUserId = workflowApprovalUser.Id,
                WorkflowAuditStatusId = (int)WorkflowAuditStatus.Passed,
                AuditRemark = $"已付款，支付流水号：{""}"
            };
            // PostAuditAsync receives both the audit model and the loaded approver row. A false
            // result is reported as a failed submission.
            if (!await _workflowApprovalFactory.PostAuditAsync(auditModel, workflowApprovalUser))
            {
                return Error(ResponseCode.InternalServerError, "审批提交失败");
            }

            return Success();
        }

        /// <summary>
        /// An unread row shows the unread text whatever its audit status. A read row shows the
        /// audit status's description, and cancellation overrides both. For example, read true,
        /// Passed and not cancelled gives the description of Passed.
        /// </summary>
        private string ApprovalStatusText(bool canceled, bool read, WorkflowAuditStatus workflowAuditStatus)
        {
            string status = read ? workflowAuditStatus.GetDescription() : "未读";
            if (canceled)
            {
                status = "已撤销";
            }
            return status;
        }

        /// <summary>
        /// Returns an HTML span for the list view. An unfinished approval shows the in-review text.
        /// A finished one shows revoked if cancelled, otherwise passed (text-success) or rejected
        /// (text-danger) depending on Passed.
        /// </summary>
        private string ApprovalStatusText2(bool canceled, bool finished, bool passed)
        {
            string status = "-";
            if (finished)
            {
                if (canceled)
                {
                    status = "<span class=\"text-default\">已撤销</span>";
                }
                else
                {
                    status = passed ? "<span class=\"text-success\">通过</span>" : "<span class=\"text-danger\">驳回</span>";
                }
            }
            else
            {
                status = "<span class=\"text-default\">审核中</span>";
            }

            return status;
        }
    }
}
