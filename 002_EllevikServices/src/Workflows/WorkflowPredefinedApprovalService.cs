/*
 * Stores the predefined approval steps of workflows and lists the steps of one workflow in step
 * order. Each method goes straight to the repository for WorkflowPredefinedApproval.
 */
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data;
using Ellevik.Services.Caching;
using Microsoft.Extensions.Caching.Distributed;

namespace Ellevik.Services.Workflows
{
    /// <summary>
    /// WorkflowPredefinedApproval service
    /// </summary>
    public class WorkflowPredefinedApprovalService : IWorkflowPredefinedApprovalService
    {
        #region Fields

        private readonly IRepository<WorkflowPredefinedApproval> _workflowPredefinedApprovalRepository;

        #endregion Fields

        #region Ctor


        public WorkflowPredefinedApprovalService(
            IRepository<WorkflowPredefinedApproval> workflowPredefinedApprovalRepository)
        {
            _workflowPredefinedApprovalRepository = workflowPredefinedApprovalRepository;
        }

        #endregion Ctor

        #region Methods
        /// <summary>
        /// Insert
        /// </summary>
        public virtual async Task InsertAsync(WorkflowPredefinedApproval entity)
        {
            await _workflowPredefinedApprovalRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Update
        /// </summary>
        public virtual async Task UpdateAsync(WorkflowPredefinedApproval entity)
        {
            await _workflowPredefinedApprovalRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Delete
        /// </summary>
        public virtual async Task DeleteAsync(WorkflowPredefinedApproval entity)
        {
            await _workflowPredefinedApprovalRepository.DeleteAsync(entity);
        }

        public virtual async Task<WorkflowPredefinedApproval> GetEntityByIdAsync(int id)
        {
            return await _workflowPredefinedApprovalRepository.GetByIdAsync(id, cache => default);
        }

        public virtual async Task<IList<WorkflowPredefinedApproval>> GetListAsync(int workflowId)
        {
            // Sorted by StepNumber with Id as tie-breaker: steps 2, 1, 1 with Ids 7, 9, 4 come
            // back as (1, 4), (1, 9), (2, 7). Only steps whose WorkflowId matches are returned,
            // and a workflow with none gives an empty list.
            return await _workflowPredefinedApprovalRepository.Table.Where(c => c.WorkflowId == workflowId).OrderBy(c => c.StepNumber).ThenBy(c => c.Id).ToListAsync();
        }
        #endregion Methods
    }
}
