/*
 * Stores workflow attribute values through one repository and lists them, either all of them or
 * those of one attribute. Both lists sort by DisplayOrder and then by Id.
 */
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data;
using Ellevik.Services.Caching;
using Microsoft.Extensions.Caching.Distributed;

namespace Ellevik.Services.Workflows
{
    /// <summary>
    /// WorkflowAttributeValue service
    /// </summary>
    public class WorkflowAttributeValueService : IWorkflowAttributeValueService
    {
        #region Fields

        /// <summary>
        /// Every method goes straight to this repository.
        /// </summary>
        private readonly IRepository<WorkflowAttributeValue> _workflowAttributeValueRepository;

        #endregion Fields

        #region Ctor

       
        public WorkflowAttributeValueService(
            IRepository<WorkflowAttributeValue> workflowAttributeValueRepository)
        {
            _workflowAttributeValueRepository = workflowAttributeValueRepository;
        }

        #endregion Ctor

        #region Methods
        /// <summary>
        /// Insert
        /// </summary>
        public virtual async Task InsertAsync(WorkflowAttributeValue entity)
        {
            await _workflowAttributeValueRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Update
        /// </summary>
        public virtual async Task UpdateAsync(WorkflowAttributeValue entity)
        {
            await _workflowAttributeValueRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Delete
        /// </summary>
        public virtual async Task DeleteAsync(WorkflowAttributeValue entity)
        {
            await _workflowAttributeValueRepository.DeleteAsync(entity);
        }

        public virtual async Task<WorkflowAttributeValue> GetEntityByIdAsync(int id)
        {
            return await _workflowAttributeValueRepository.GetByIdAsync(id, cache => default);
        }

        public virtual async Task<IList<WorkflowAttributeValue>> GetListAsync()
        {
            // Id breaks ties between equal DisplayOrder values, so the order stays the same from
            // call to call; an empty table gives an empty list.
            return await _workflowAttributeValueRepository.Table.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();
        }

        public virtual async Task<IList<WorkflowAttributeValue>> GetListAsync(int attributeId)
        {
            // Only values whose AttributeId equals the argument are returned, in the same order as
            // the full list; an attribute with no values yields an empty list.
            return await _workflowAttributeValueRepository.Table.Where(c => c.AttributeId == attributeId).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();
        }
        #endregion Methods
    }
}
