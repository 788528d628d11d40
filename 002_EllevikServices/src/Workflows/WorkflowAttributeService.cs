using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data;
namespace Ellevik.Services.Workflows
{
    /// <summary>
    /// Workflow service
    /// </summary>
    public partial class WorkflowAttributeService : IWorkflowAttributeService
    {
        #region Fields

        private readonly IRepository<WorkflowAttribute> _workflowAttributeRepository;
        #endregion

        #region Ctor

        public WorkflowAttributeService(IRepository<WorkflowAttribute> workflowAttributeRepository)
        {
            _workflowAttributeRepository = workflowAttributeRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inserts a workflow information
        /// </summary>
        /// <param name="entity">Workflow information</param>
        public virtual async Task InsertAsync(WorkflowAttribute entity)
        {

            await _workflowAttributeRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Updates a workflow information
        /// </summary>
        /// <param name="entity">Workflow information</param>
        public virtual async Task UpdateAsync(WorkflowAttribute entity)
        {

            await _workflowAttributeRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Deletes a workflow information
        /// </summary>
        /// <param name="entity">Workflow information</param>
        public virtual async Task DeleteAsync(WorkflowAttribute entity)
        {

            await _workflowAttributeRepository.DeleteAsync(entity);

        }

        /// <summary>
        /// Gets a workflow information
        /// </summary>
        /// <param name="id">workflow information identifier</param>
        /// <returns>Workflow information</returns>
        public virtual async Task<WorkflowAttribute> GetEntityByIdAsync(int id)
        {
            // The cache key selector returns null, so no cache key is given for this lookup.
            return await _workflowAttributeRepository.GetByIdAsync(id, cache => null);
        }

        /// <summary>
        /// Gets a workflow information list
        /// </summary>
        public virtual async Task<IList<WorkflowAttribute>> GetListAsync(int workflowId)
        {

            // Attributes come back in display order, and Id breaks ties between equal display
            // orders so the order is repeatable. A workflow with no attributes yields an empty
            // list.
            return await _workflowAttributeRepository.Table.Where(wa => wa.WorkflowId == workflowId).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();
        }

        #endregion
    }
}
