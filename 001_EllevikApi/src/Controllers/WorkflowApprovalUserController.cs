/*
 * Takes one approval decision from the signed-in user on a workflow approval step. Audit runs its
 * checks in a fixed order: the approval named by the model's guid must exist, the per-user
 * approval record must exist, that record must belong to the current user, and a result must be
 * chosen. Only then are the model and record handed to IWorkflowApprovalFactory, whose boolean
 * outcome decides between success and an error reply.
 */
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Workflows;
using Ellevik.Core.Domain.Customers;
using Ellevik.Services.Workflows;
using Ellevik.Api.Factories;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using System;
using Ellevik.Api.Framework.Controllers;

namespace Ellevik.Api.Controllers
{
    [Route("api/workflows/workflow/approval/user")]
    public class WorkflowApprovalUserController : BaseAuthorizeController
    {
        #region Fields

        private readonly IWorkflowApprovalService _workflowApprovalService;
        private readonly IWorkflowApprovalUserService _workflowApprovalUserService;
        private readonly IWorkflowApprovalFactory _workflowApprovalFactory;

        #endregion

        #region Ctor

        public WorkflowApprovalUserController(IWorkflowApprovalService workflowApprovalService,
            IWorkflowApprovalUserService workflowApprovalUserService,
            IWorkflowApprovalFactory workflowApprovalFactory)
        {
            _workflowApprovalService = workflowApprovalService;
            _workflowApprovalUserService = workflowApprovalUserService;
            _workflowApprovalFactory = workflowApprovalFactory;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 审批操作
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("Audit")]
        public async Task<IActionResult> Audit(AuditModel model)
        {
            // Id of the authenticated user, compared below with the owner of the approval record.
            var userinfoId = CurrentUserinfo.Id;

            // The model carries the approval's guid in a form converted by ToGuid before lookup;
            // the loaded approval serves only as an existence check here.
            var workflowApproval = await _workflowApprovalService.GetWorkflowApprovalByGuidAsync(model.WorkflowApprovalGid.ToGuid());
            if (workflowApproval == null)
                return await ErrorAsync(ResponseCode.NotFound, "");

            var workflowApprovalUser = await _workflowApprovalUserService.GetEntityByIdAsync(model.WorkflowApprovalUserId);
            if (workflowApprovalUser == null)
                return Error(ResponseCode.NotFound, "审核流程信息不存在");

            // Only the user assigned to this approval record may submit it; a mismatch is answered
            // with InternalServerError rather than a not-found code.
            if (workflowApprovalUser.UserinfoId != userinfoId)
                return Error(ResponseCode.InternalServerError, "当前用户没有审核权限");

            // Zero means no result was chosen; this check runs only after ownership has been
            // confirmed.
            if (model.WorkflowAuditStatusId == 0)
                return Error(ResponseCode.NotFound, "请选择批复结果");

            // The factory reports failure as false, which is turned into an error reply instead of
            // Success.
            var success = await _workflowApprovalFactory.PostAuditAsync(model, workflowApprovalUser);
            if (!success)
                return Error(ResponseCode.InternalServerError, "审批提交失败");

            return Success();
        }

        #endregion
    }
}
