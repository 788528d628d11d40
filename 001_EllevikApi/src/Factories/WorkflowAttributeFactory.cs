/*
 * Builds, stores and reads the custom fields of workflow approvals. Fields are defined per
 * workflow by the attribute service. Their values are saved as generic attributes under the
 * Workflow key group, with the approval id as entity id and
 * WorkflowAttributeControlModelName(field id) as key. GetWorkflowAttributeHtmlAsync renders the
 * form controls and InsertOrUpdateAttributeAsync saves the posted values.
 * GetWorkflowAttributeValuesAsync returns them by stored key, and
 * GetWorkflowAttributeForDetailAsync returns them by field name.
 */
using Ellevik.Api.Extensions;
using Ellevik.Api.Framework;
using Ellevik.Api.Models.Common;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Services.Common;
using Ellevik.Services.Workflows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories
{
    public partial class WorkflowAttributeFactory : IWorkflowAttributeFactory
    {
        #region Fields
        
        private readonly IWorkflowService _workflowService;
        private readonly IWorkflowAttributeService _workflowAttributeService;
        private readonly IWorkflowAttributeValueService _workflowAttributeValueService;
        private readonly IGenericAttributeRecordService _genericAttributeService;
        
        #endregion

        #region Ctor

        public WorkflowAttributeFactory(IWorkflowService workflowService,
            IWorkflowAttributeService workflowAttributeService,
            IWorkflowAttributeValueService workflowAttributeValueService,
            IGenericAttributeRecordService genericAttributeService)
        {
            _workflowService = workflowService;
            _workflowAttributeService = workflowAttributeService;
            _workflowAttributeValueService = workflowAttributeValueService;
            _genericAttributeService = genericAttributeService;
        }

        #endregion

        #region Methods

        public virtual async Task<string> GetWorkflowAttributeHtmlAsync(int workflowId, bool fromFilter = false)
        {
            var stringBuilder = new StringBuilder();

            var workflowAttributeList = await _workflowAttributeService.GetListAsync(workflowId);
            // All attribute values are loaded in one call and matched to each field in memory by
            // AttributeId.
            var workflowAttributeValues = (await _workflowAttributeValueService.GetListAsync()).ToList();

            foreach (var workflowAttribute in workflowAttributeList)
            {
                // Each field gets only its own options, copied into AttributeValueModel2 with the
                // pre-selected flag and display order.
                var values = workflowAttributeValues.FindAll(cav => cav.AttributeId == workflowAttribute.Id).Select(
                    m => { return new AttributeValueModel2 {AttributeId = m.AttributeId, Name = m.Name, IsPreSelected = m.IsPreSelected, DisplayOrder = m.DisplayOrder}; });

                // The control id is the same key that InsertOrUpdateAttributeAsync and the detail
                // lookup use, so posted values can be matched back to the field.
                var controlId = EllevikWorkflowDefaults.WorkflowAttributeControlModelName(workflowAttribute.Id);

                // In filter mode no field is marked required. Example: a required field renders as
                // required on the submit form but not in a filter.
                var isRequired = !fromFilter && workflowAttribute.IsRequired;

                // The control markup of each field is appended in the order the service returns
                // the fields; with no fields the result is empty.
                stringBuilder.Append(AttributeParserHelper.ParseCustomAttributes(
                    workflowAttribute.AttributeControlType, controlId, workflowAttribute.Name, isRequired, values));
            }

            return stringBuilder.ToString();
        }

        public virtual async Task<Dictionary<string, object>> GetWorkflowAttributeValuesAsync(int workflowApprovalId)
        {
            var dic = new Dictionary<string, object>();

            // Reads the generic attributes saved for this approval id under the Workflow key
            // group, the group InsertOrUpdateAttributeAsync writes to.
            var attributes = (await _genericAttributeService.GetAttributesForEntityAsync(workflowApprovalId, nameof(Workflow))).ToList();

            foreach (var attribute in attributes)
            {
                // Dictionary.Add throws if the same key comes back twice.
                dic.Add(attribute.Key, attribute.Value);
            }

            return dic;
        }

        /// <summary>
        /// Lists every field of the workflow by its display name, with an empty string when the
        /// approval has no stored value for it. Add throws when two fields share a name.
        /// </summary>
        public virtual async Task<Dictionary<string, string>> GetWorkflowAttributeForDetailAsync(int workflowId, int workflowApprovalId)
        {
            var dic = new Dictionary<string, string>();

            var mWorkflowAttributeList = await _workflowAttributeService.GetListAsync(workflowId);
            var genericAttributes = (await _genericAttributeService.GetAttributesForEntityAsync(workflowApprovalId, nameof(Workflow))).ToList();

            foreach (var mWorkflowAttribute in mWorkflowAttributeList)
            {
                var key = EllevikWorkflowDefaults.WorkflowAttributeControlModelName(mWorkflowAttribute.Id);
                var val = genericAttributes.Find(m => m.Key == key) == null ? "" : genericAttributes.Find(m => m.Key == key).Value;
                dic.Add(mWorkflowAttribute.Name, val);
            }

            return dic;
        }

        /// <summary>
        /// Writes a value for every field of the workflow on the approval (key group Workflow, as
        /// the detail reads it), keyed by its control name, not only for the keys present in AttributeValues.
        /// </summary>
        public virtual async Task InsertOrUpdateAttributeAsync(int workflowId, int workflowApprovalId, Dictionary<string, string> AttributeValues)
        {
            var workflowAttributeList = await _workflowAttributeService.GetListAsync(workflowId);

            foreach (var mWorkflowAttribute in workflowAttributeList)
            {
                var key = EllevikWorkflowDefaults.WorkflowAttributeControlModelName(mWorkflowAttribute.Id);
                // Picks the posted value for this key, read according to the field's control type.
                var mWorkflowAttributeValue = CustomAttributeUti.GetCustomAttributeValueByKey(key, mWorkflowAttribute.AttributeControlType, AttributeValues);
                // The approval id is passed as a Workflow with that Id, so the value is saved
                // under the Workflow key group that both read methods query.
                await _genericAttributeService.SaveAttributeAsync(new Workflow { Id = workflowApprovalId }, key, mWorkflowAttributeValue);
            } 
        }
        #endregion
    }
}
