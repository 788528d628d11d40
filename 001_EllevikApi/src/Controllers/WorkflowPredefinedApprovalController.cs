/*
 * Maintains the ordered approvers predefined for a workflow under
 * api/workflows/WorkflowPredefinedApproval. Each approver record holds a UserinfoId or a RoleId
 * plus a StepNumber. The two add handlers number a new record one past the last record
 * GetListAsync returns for the workflow, starting at 1, so the order depends on that list coming
 * back in step order. Get returns the workflow with its approvers expanded to user details.
 * GetApprovalUserList supplies every user and role to choose from, and Delete removes one record
 * without renumbering the rest.
 */
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Workflows;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Services.Account;
using Ellevik.Services.Workflows;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Api.Controllers
{
    [Route("api/workflows/WorkflowPredefinedApproval")]
    public class WorkflowPredefinedApprovalController : BaseAuthorizeController
    {
        #region Fields

        private readonly IDeptService _deptService;
        private readonly IWorkflowService _workflowService;
        private readonly IWorkflowPredefinedApprovalService _workflowPredefinedApprovalService;
        private readonly IUserinfoService _userinfoService;
        private readonly IRoleService _roleService;

        #endregion

        #region Ctor

        public WorkflowPredefinedApprovalController(IDeptService deptService,
            IWorkflowService workflowService,
            IWorkflowPredefinedApprovalService workflowPredefinedApprovalService,
            IUserinfoService userinfoService,
            IRoleService roleService)
        {
            _deptService = deptService;
            _workflowService = workflowService;
            _workflowPredefinedApprovalService = workflowPredefinedApprovalService;
            _userinfoService = userinfoService;
            _roleService = roleService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 工作流基础信息
        /// </summary>
        /// <param name="workflowId"></param>
        /// <returns></returns>
        [HttpGet("Get")]
        public async Task<IActionResult> Get(int workflowId)
        {
            // Same shape as WorkflowController.Get: the lookup runs even for id 0, whose model
            // only gets display order 20.
            var entity = await _workflowService.GetEntityByIdAsync(workflowId);
            var model = new WorkflowModel();
            if (workflowId == 0)
            {
                model.DisplayOrder = 20;
            }
            else
            {
                model = entity.ToModel<WorkflowModel>();
            }

            // Each approver record is expanded with one user lookup plus awaited photo and
            // department lookups, made in sequence.
            var workflowPredefinedApprovals = await _workflowPredefinedApprovalService.GetListAsync(workflowId);
            foreach (var workflowPredefinedApproval in workflowPredefinedApprovals)
            {
                var userinfo = await _userinfoService.GetUserinfoByIdAsync(workflowPredefinedApproval.UserinfoId);
                model.ApprovalUserList.Add(new ApprovalUserModel
                {
                    Id = workflowPredefinedApproval.Id,
                    UserinfoGuid = userinfo.Gid.ToString("N"),
                    Realname = userinfo.Realname,
                    Mobile = userinfo.Mobile,
                    PhotoUrl = await _userinfoService.GetUserinfoPhotoUrlAsync(workflowPredefinedApproval.UserinfoId),
                    DeptName = await _deptService.GetDeptNameAsync(userinfo.DeptId)
                });
            }

            return Json(model);
        }

        /// <summary>
        /// 添加一条员工审批流
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="userinfoGuid"></param>
        /// <returns></returns>
        [HttpGet("AddApprovalUser")]
        public async Task<IActionResult> AddApprovalUser(int workflowId, System.Guid userinfoGuid)
        {
            // Zero means the workflow has not been saved yet, so no approver can reference it; the
            // reply is NotFound.
            if (workflowId == 0)
                return Error(Framework.Controllers.ResponseCode.NotFound, "请先保存工作流信息");

            // The user is resolved from the guid so that the numeric Id can be stored on the
            // approval record.
            var userinfo = await _userinfoService.GetUserinfoByGuidAsync(userinfoGuid);
            // The step is one past the last record returned: with steps 1, 2, 3 the next is 4, and
            // with no records it stays 1.
            var approval = (await _workflowPredefinedApprovalService.GetListAsync(workflowId)).LastOrDefault();
            int stepNumber = 1;
            if (approval != null)
            {
                stepNumber = approval.StepNumber + 1;
            }
            // Only UserinfoId is set, which marks this as a user-based step.
            var entity = new WorkflowPredefinedApproval()
            {
                UserinfoId = userinfo.Id,
                WorkflowId = workflowId,
                StepNumber = stepNumber,
            };
            await _workflowPredefinedApprovalService.InsertAsync(entity);

            return Success();
        }

        /// <summary>
        /// 添加一条角色审批流
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="roleId"></param>
        /// <returns></returns>
        [HttpGet("AddApprovalRole")]
        public async Task<IActionResult> AddApprovalRole(int workflowId, int roleId)
        {
            // Same saved-workflow precondition as AddApprovalUser.
            if (workflowId == 0)
                return Error(Framework.Controllers.ResponseCode.NotFound, "请先保存工作流信息");

            var role = await _roleService.GetRoleByIdAsync(roleId);
            // Step numbering follows the same rule as for users, so user and role steps share one
            // sequence.
            var approval = (await _workflowPredefinedApprovalService.GetListAsync(workflowId)).LastOrDefault();
            int stepNumber = 1;
            if (approval != null)
            {
                stepNumber = approval.StepNumber + 1;
            }
            // Only RoleId, taken from the query, is set, which marks this as a role-based step.
            var entity = new WorkflowPredefinedApproval()
            {
                RoleId = roleId,
                WorkflowId = workflowId,
                StepNumber = stepNumber,
            };
            await _workflowPredefinedApprovalService.InsertAsync(entity);

            return Success();
        }

        /// <summary>
        /// 审批流删除
        /// </summary>
        /// <param name="id">审批流id</param>
        /// <returns></returns>
        [HttpGet("Delete")]
        public async Task<IActionResult> Delete(int id)
        {
            // Removing a middle step leaves a gap: deleting step 2 of 1, 2, 3 leaves 1 and 3, and
            // the next add still gets 4.
            var entity = await _workflowPredefinedApprovalService.GetEntityByIdAsync(id);
            await _workflowPredefinedApprovalService.DeleteAsync(entity);
            return Success();
        }
        /// <summary>
        /// 获取审批人员及角色列表
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetApprovalUserList")]
        public async Task<IActionResult> GetApprovalUserList()
        {
            // Both lists are loaded through GetPagedListAsync called without arguments.
            var userinfos = await _userinfoService.GetPagedListAsync();
            var roles = await _roleService.GetPagedListAsync();

            // SelectAwait runs the photo and department lookups for each user in turn, and
            // ToListAsync collects the results before the response is built.
            var users = await userinfos
                .SelectAwait(async m => new
                {
                    UserinfoGuid = m.Gid.ToString("N"),
                    Realname = m.Realname,
                    Mobile = m.Mobile,
                    PhotoUrl = await _userinfoService.GetUserinfoPhotoUrlAsync(m.Id),
                    DeptName = await _deptService.GetDeptNameAsync(m.DeptId)
                }).ToListAsync();

            // Roles are cut down to id and name.
            var roles1 = roles.Select(m => new { m.Id, m.RoleName });
            // The anonymous member names, users and roles1, become the keys of the JSON response.
            return Json(new { users,  roles1 });
        }

        #endregion
    }
}
