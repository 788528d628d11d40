/*
 * Stores and queries per-user approval records for workflow approvals. Insert, update, delete and
 * get-by-id go straight to the approval-user repository. The list and page queries are built as
 * composable queries and run only at ToListAsync or the paged call. When they need the parent
 * approval's cancel flag, creation time or title, they join to the approval table on
 * WorkflowApprovalId.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data;
namespace Ellevik.Services.Workflows
{
    /// <summary>
    /// WorkflowApprovalUser service
    /// </summary>
    public partial class WorkflowApprovalUserService : IWorkflowApprovalUserService
    {
        #region Fields

        private readonly IRepository<WorkflowApprovalUser> _workflowApprovalUserRepository;
        private readonly IRepository<WorkflowApproval> _workflowApprovalRepository;

        #endregion

        #region Ctor

        public WorkflowApprovalUserService(IRepository<WorkflowApprovalUser> workflowApprovalUserRepository,
            IRepository<WorkflowApproval> workflowApprovalRepository)
        {
            _workflowApprovalUserRepository = workflowApprovalUserRepository;
            _workflowApprovalRepository = workflowApprovalRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inserts a workflow information
        /// </summary>
        /// <param name="entity">Workflow information</param>
        public virtual async Task InsertAsync(WorkflowApprovalUser entity)
        {
            await _workflowApprovalUserRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Updates a workflow information
        /// </summary>
        /// <param name="entity">Workflow information</param>
        public virtual async Task UpdateAsync(WorkflowApprovalUser entity)
        {
            await _workflowApprovalUserRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Deletes a workflow information
        /// </summary>
        /// <param name="entity">Workflow information</param>
        public virtual async Task DeleteAsync(WorkflowApprovalUser entity)
        {
            await _workflowApprovalUserRepository.DeleteAsync(entity);
        }

        /// <summary>
        /// Gets a workflow information
        /// </summary>
        /// <param name="id">workflow information identifier</param>
        /// <returns>Workflow information</returns>
        public virtual async Task<WorkflowApprovalUser> GetEntityByIdAsync(int id)
        {
            // The second argument is a key factory that returns null rather than a key.
            return await _workflowApprovalUserRepository.GetByIdAsync(id, cache => null);
        }

        /// <summary>
        /// Gets WorkflowApprovalUser list
        /// </summary>
        /// <param name="workflowApprovalId">WorkflowApproval identifier</param>
        /// <returns>WorkflowApprovalUsers</returns>
        public virtual async Task<IList<WorkflowApprovalUser>> GetListAsync(int workflowApprovalId)
        {

            // Records come in step order, and Id breaks ties within a step so repeated calls
            // return the same order.
            return await _workflowApprovalUserRepository.Table.Where(c => c.WorkflowApprovalId == workflowApprovalId).OrderBy(c => c.StepNumber).ThenBy(c => c.Id).ToListAsync();
        }

        /// <summary>
        /// Gets unread WorkflowApprovalUser for user
        /// </summary>
        /// <param name="userinfoId">Userinfo identifier</param>
        /// <returns>WorkflowApprovalUsers</returns>
        public virtual async Task<IList<WorkflowApprovalUser>> GetUnreadListByUserinfoIdAsync(int userinfoId)
        {

            // The base filter keeps only records that are both unread and active, before any user
            // or approval filtering.
            var list = _workflowApprovalUserRepository.Table
                  .Where(m => !m.Read).Where(c => c.Active);


            // A userinfoId of zero or less applies no user filter, so unread records for every
            // user are returned.
            if (userinfoId > 0)
            {
                list = list.Where(c => c.UserinfoId == userinfoId);
            }

            // The inner join drops any user record whose approval row is missing and excludes
            // canceled approvals. The newest approvals come first, with ties broken by descending
            // approval id, and only the user record is projected out.
            var temp = await list.Join(_workflowApprovalRepository.Table, wau => wau.WorkflowApprovalId, wa => wa.Id, (wau, wa) => new { wau, wa })
                .Where(x => x.wa.Canceled == false).OrderByDescending(x => x.wa.CreatedUtc).ThenByDescending(x => x.wau.WorkflowApprovalId).Select(x => x.wau).ToListAsync();

            return temp;
        }

        /// <summary>
        /// workflowStatusId selects the set. With 0, no status filter is applied. With 1, only
        /// unread records are kept. A value from 2 to 98 keeps read records with that audit status,
        /// so 5 yields read records with status 5. With 99, the status filters are skipped and only
        /// canceled approvals are returned. Other values, such as 100, apply no status filter and
        /// keep non-canceled approvals.
        /// </summary>
        public virtual async Task<IPagedList<WorkflowApprovalUser>> GetPageListByUserinfoIdAsync(int userinfoId,
            int workflowStatusId = 0, bool showInactive = false, string searchText = "",
            int pageIndex = 0, int pageSize = int.MaxValue)
        {

            //query
            var query = _workflowApprovalUserRepository.Table;

            if (userinfoId > 0)
            {
                query = query.Where(c => c.UserinfoId == userinfoId);
            }

            if (workflowStatusId > 1 && workflowStatusId < 99)
            {
                query = query.Where(wau => wau.WorkflowAuditStatusId == workflowStatusId && wau.Read);
            }
            if (workflowStatusId == 1)
            {
                query = query.Where(wau => wau.Read == false);
            }

            //status 99 (Canceled) returns only canceled approvals, without any status filtering
            query = query.Join(_workflowApprovalRepository.Table, wau => wau.WorkflowApprovalId, wa => wa.Id, (wau, wa) => new { wau, wa })
                .Where(x => x.wa.Canceled == (workflowStatusId == 99)).Select(x => x.wau);

            

            // Inactive records are hidden unless the caller asks for them.
            if (!showInactive)
            {
                query = query.Where(c => c.Active);
            }
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // A second join is needed because the earlier projection kept only the user
                // record. Contains does a substring match on the approval title.
                query = query.Join(_workflowApprovalRepository.Table, wau => wau.WorkflowApprovalId, wa => wa.Id, (wau, wa) => new { wau, wa })
                .Where(x => x.wa.Title.Contains(searchText)).Select(x => x.wau);
            }



            // Order from Recently created date to older one;
            query = query.OrderByDescending(c => c.WorkflowApprovalId);

            // The lambda ignores its input and returns the fully filtered and ordered query built
            // above for paging.
            var list = await _workflowApprovalUserRepository.GetAllPagedAsync(func => query, pageIndex, pageSize);

            return list;
        }

        #endregion
    }
}
