/*
 * Manages workflow definitions and their custom attributes under api/workflows/workflow. The data
 * has three layers: workflows, attributes tied to a workflow by WorkflowId, and values tied to an
 * attribute by AttributeId. Read handlers map entities to models through ToModel and attach
 * related lists, such as predefined approvers with user, photo and department details, or an
 * attribute's values. Save handlers branch on Id == 0, inserting a new entity or loading, mapping
 * and updating the existing one. Removing a workflow sets its Delete flag and updates it, while
 * attributes and values are removed through DeleteAsync.
 */
using Ellevik.Api.Framework;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Workflows;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Workflows;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers
{
    [Route("api/workflows/workflow")]
    public class WorkflowController : BaseAuthorizeController
    {
        #region Fields

        /// <summary>
        /// Resolves department names shown beside each predefined approver.
        /// </summary>
        private readonly IDeptService _deptService;
        private readonly IUserinfoService _userinfoService;
        /// <summary>
        /// Source of workflow entities for listing, reading, saving and flagging as deleted.
        /// </summary>
        private readonly IWorkflowService _workflowService;
        /// <summary>
        /// Supplies the approver records attached to a workflow for the Get response.
        /// </summary>
        private readonly IWorkflowPredefinedApprovalService _workflowPredefinedApprovalService;
        private readonly IWorkflowAttributeService _workflowAttributeService;
        /// <summary>
        /// Holds the selectable values that belong to one workflow attribute.
        /// </summary>
        private readonly IWorkflowAttributeValueService _workflowAttributeValueService;

        #endregion

        #region Ctor

        public WorkflowController(IDeptService deptService,
            IUserinfoService userinfoService,
            IWorkflowService workflowService,
            IWorkflowPredefinedApprovalService workflowPredefinedApprovalService,
            IWorkflowAttributeService workflowAttributeService,
            IWorkflowAttributeValueService workflowAttributeValueService)
        {
            _deptService = deptService;
            _userinfoService = userinfoService;
            _workflowService = workflowService;
            _workflowPredefinedApprovalService = workflowPredefinedApprovalService;
            _workflowAttributeService = workflowAttributeService;
            _workflowAttributeValueService = workflowAttributeValueService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 工作流列表
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetList")]
        public async Task<IActionResult> GetListAsync()
        {
            // Each workflow is cut down to an anonymous shape, with its two boolean flags passed
            // through BoolToHtml for display; that shape is what gets serialized.
            var list = (await _workflowService.GetPagedListAsync())
                .Select(m => new { m.Id, m.Title, m.Description, SystemWorkflow = m.SystemWorkflow.BoolToHtml(), Published = m.Published.BoolToHtml(), m.DisplayOrder });
            return Json(list);
        }

        /// <summary>
        /// 工作流基础信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet("Get")]
        public async Task<IActionResult> Get(int id)
        {
            // The lookup runs even for id 0, but its result is read only in the else branch.
            var entity = await _workflowService.GetEntityByIdAsync(id);
            var model = new WorkflowModel();
            if (id == 0)
            {
                // A new workflow starts with display order 20, the same default given to new
                // attributes in GetWorkflowAttribute.
                model.DisplayOrder = 20;
            }
            else
            {
                // ToModel replaces the whole model object, so the default order above never
                // applies to an existing workflow.
                model = entity.ToModel<WorkflowModel>();
            }

            #region 获取审核人员

            // The query runs with id 0 too, and every returned approval record becomes one
            // ApprovalUserModel in ApprovalUserList.
            var workflowPredefinedApprovals = await _workflowPredefinedApprovalService.GetListAsync(id);
            foreach (var workflowPredefinedApproval in workflowPredefinedApprovals)
            {
                // Each approver costs three awaited calls (user, photo URL, department name), made
                // one after another; three approvers means nine calls. Format "N" writes the guid
                // as 32 hex digits without hyphens.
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

            #endregion

            return Json(model);
        }

        /// <summary>
        /// 工作流基础信息修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("Post")]
        public async Task<IActionResult> Post(WorkflowModel model)
        {
            // Id 0 marks a model that has not been stored yet.
            if (model.Id == 0)
            {
                // The full name is needed because the controller class is itself called
                // WorkflowController inside a namespace where Workflow could be ambiguous; the
                // model becomes a fresh entity.
                var entity = model.ToEntity<Ellevik.Core.Domain.Workflows.Workflow>();
                await _workflowService.InsertAsync(entity);
            }
            else
            {
                // The stored entity is loaded first so the model's values are mapped onto it, and
                // the instance ToEntity returns is the one updated.
                var entity = await _workflowService.GetEntityByIdAsync(model.Id);
                entity = model.ToEntity(entity);
                await _workflowService.UpdateAsync(entity);
            }
            return Success();
        }

        /// <summary>
        /// 工作流删除
        /// </summary>
        /// <param name="id">工作流id</param>
        /// <returns></returns>
        [HttpGet("Delete")]
        public async Task<IActionResult> Delete(int id)
        {
            var entity = await _workflowService.GetEntityByIdAsync(id);
            // Deletion is a flag on the row, saved through UpdateAsync; the record itself stays in
            // the store.
            entity.Delete = true;
            await _workflowService.UpdateAsync(entity);

            return Success();
        }

        /// <summary>
        /// 获取工作流属性列表
        /// </summary>
        /// <param name="workflowId">工作流ID</param>
        /// <returns></returns>
        [HttpGet("GetWorkflowAttributeList")]
        public async Task<IActionResult> GetWorkflowAttributeList(int workflowId)
        {
            // The workflow must exist before its attributes are listed.
            var entity = await _workflowService.GetEntityByIdAsync(workflowId);
            if (entity == null)
                return Error(Framework.Controllers.ResponseCode.NotFound, "对象不存在");

            var WorkflowAttributeList = await _workflowAttributeService.GetListAsync(workflowId);
            // Each attribute keeps its id, name and order, with the required flag passed through
            // BoolToHtml and the control type replaced by its enum description.
            var list = WorkflowAttributeList.Select(m => new { m.Id, m.Name, IsRequired = m.IsRequired.BoolToHtml(), AttributeControlTypeName = EnumUti.GetDescription(m.AttributeControlType), m.DisplayOrder });

            return Json(list);
        }

        /// <summary>
        /// 工作流属性信息获取
        /// </summary>
        /// <param name="workflowAttributeId">工作流属性ID</param>
        /// <param name="workflowId">工作流ID</param>
        /// <returns></returns>
        [HttpGet("GetWorkflowAttribute")]
        public async Task<IActionResult> GetWorkflowAttribute(int workflowAttributeId, int workflowId)
        {
            // The parent workflow must exist whether or not an attribute id is given.
            var workflow = await _workflowService.GetEntityByIdAsync(workflowId);
            if (workflow == null)
                return Error(Framework.Controllers.ResponseCode.NotFound, "对象不存在");

            var entity = await _workflowAttributeService.GetEntityByIdAsync(workflowAttributeId);
            // An id of 0 or one matching nothing yields a blank model instead of an error, which
            // is how a new attribute form is produced.
            var model = entity == null ? new WorkflowAttributeModel() : entity.ToModel<WorkflowAttributeModel>();

            if (entity == null)
            {
                // A blank model is bound to the requested workflow and given the default display
                // order 20.
                model.WorkflowId = workflow.Id;
                model.DisplayOrder = 20;
            }
            else
            {
                // An existing attribute carries its values as an anonymous list, with
                // IsPreSelected sent both raw and through BoolToHtml.
                var workflowAttributeValueList = await _workflowAttributeValueService.GetListAsync(entity.Id);
                model.WorkflowAttributeValueList = workflowAttributeValueList.Select(m => new { m.Id, m.Name, m.IsPreSelected, IsPreSelectedName = m.IsPreSelected.BoolToHtml(), m.DisplayOrder });
            }
            // The control type options come from the AttributeControlType enum and are attached in
            // both branches.
            model.AttributeControlTypeList = EnumUti.GetDictionaryList(typeof(AttributeControlType));
            return Json(model);
        }

        /// <summary>
        /// 工作流属性信息修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("PostWorkflowAttribute")]
        public async Task<IActionResult> PostWorkflowAttribute(WorkflowAttributeModel model)
        {
            // Same insert-or-update rule as Post: Id 0 inserts, any other id loads and maps onto
            // the stored attribute.
            if (model.Id == 0)
            {
                var entity = model.ToEntity<WorkflowAttribute>();
                await _workflowAttributeService.InsertAsync(entity);
            }
            else
            {
                var entity = await _workflowAttributeService.GetEntityByIdAsync(model.Id);
                entity = model.ToEntity(entity);
                await _workflowAttributeService.UpdateAsync(entity);
            }
            return Success();
        }

        /// <summary>
        /// 工作流属性删除
        /// </summary>
        /// <param name="workflowAttributeId">要删除的工作流属性ID</param>
        /// <returns></returns>
        [HttpGet("DeleteWorkflowAttribute")]
        public async Task<IActionResult> DeleteWorkflowAttribute(int workflowAttributeId)
        {
            // Unlike workflows, an attribute is removed through DeleteAsync rather than flagged.
            var entity = await _workflowAttributeService.GetEntityByIdAsync(workflowAttributeId);
            if (entity == null)
                return Error(Framework.Controllers.ResponseCode.NotFound, "对象不存在");

            await _workflowAttributeService.DeleteAsync(entity);

            return Success();
        }

        /// <summary>
        /// 工作流属性值新增
        /// </summary>
        /// <param name="workflowAttributeId">工作流属性ID</param>
        /// <param name="name">名称</param>
        /// <param name="isPreSelected">是否默认</param>
        /// <param name="displayOrder">排序值</param>
        /// <returns></returns>
        [HttpGet("AddAttributeValue")]
        public async Task<IActionResult> AddAttributeValue(int workflowAttributeId, string name, bool isPreSelected, int displayOrder)
        {
            // The attribute must exist; the new value is linked through its Id, and name, default
            // flag and order are taken from the query string as given.
            var workflowAttribute = await _workflowAttributeService.GetEntityByIdAsync(workflowAttributeId);
            if (workflowAttribute == null)
                return Error(Framework.Controllers.ResponseCode.NotFound, "对象不存在");

            var attributeValue = new WorkflowAttributeValue()
            {
                AttributeId = workflowAttribute.Id,
                Name = name,
                IsPreSelected = isPreSelected,
                DisplayOrder = displayOrder
            };
            await _workflowAttributeValueService.InsertAsync(attributeValue);

            return Success();
        }

        /// <summary>
        /// 工作流属性值删除
        /// </summary>
        /// <param name="workflowAttributeValueId">工作流属性值ID</param>
        /// <returns></returns>
        [HttpGet("DeleteAttributeValue")]
        public async Task<IActionResult> DeleteAttributeValue(int workflowAttributeValueId)
        {
            // Missing values are answered with NotFound before DeleteAsync is reached.
            var entity = await _workflowAttributeValueService.GetEntityByIdAsync(workflowAttributeValueId);
            if (entity == null)
                return Error(Framework.Controllers.ResponseCode.NotFound, "对象不存在");
            await _workflowAttributeValueService.DeleteAsync(entity);

            return Success();
        }

        #endregion
    }
}
