/*
 * Stores workflows and lists those whose Delete flag is false, either as a page or as a full list.
 * Both lists sort by DisplayOrder and then by Id; the full list also hides workflows flagged
 * SystemWorkflow unless asked to show them.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data;
using Ellevik.Services.Caching;
using Microsoft.Extensions.Caching.Distributed;

namespace Ellevik.Services.Workflows
{
    /// <summary>
    /// Workflow service
    /// </summary>
    public class WorkflowService : IWorkflowService
    {
        #region Fields

        private readonly IRepository<Workflow> _workflowRepository;

        #endregion Fields

        #region Ctor


        public WorkflowService(
            IRepository<Workflow> workflowRepository)
        {
            _workflowRepository = workflowRepository;
        }

        #endregion Ctor

        #region Methods
        /// <summary>
        /// Insert
        /// </summary>
        public virtual async Task InsertAsync(Workflow entity)
        {
            await _workflowRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Update
        /// </summary>
        public virtual async Task UpdateAsync(Workflow entity)
        {
            await _workflowRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Delete
        /// </summary>
        public virtual async Task DeleteAsync(Workflow entity)
        {
            await _workflowRepository.DeleteAsync(entity);
        }

        public virtual async Task<Workflow> GetEntityByIdAsync(int id)
        {
            return await _workflowRepository.GetByIdAsync(id, cache => default);
        }

        public virtual async Task<IPagedList<Workflow>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            // Rows with Delete set stay in the table but are left out of both lists.
            var query = _workflowRepository.Table.Where(m => !m.Delete);//取已创建的

            query = query.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id);
            // The prepared query is handed to GetAllPagedAsync unchanged; the default pageSize of
            // int.MaxValue returns all matching workflows on one page.
            return await _workflowRepository.GetAllPagedAsync(func => query, pageIndex, pageSize);
        }

        public virtual async Task<IList<Workflow>> GetListAsync(bool showSystemWorkFlow=false)
        {
            var query = _workflowRepository.Table.Where(m => !m.Delete);//取已创建的
            // By default system workflows are hidden; passing true returns them along with the
            // rest.
            if(!showSystemWorkFlow)
            {
                query=query.Where(w => !w.SystemWorkflow);//不显示系统工作流
            }

            query = query.OrderBy(w => w.DisplayOrder).ThenBy(w => w.Id);
            return await query.ToListAsync(); 
        }
        #endregion Methods
    }
}
