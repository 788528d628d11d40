/*
 * Stores and queries workflow approvals through two repositories: one for the approvals themselves
 * and one for the per-user approval records that link a user to an approval and carry that user's
 * read flag and audit status. InsertAsync fills in identity, state flags and timestamps before
 * saving. The paging methods build one LINQ query step by step (optional join, optional filters,
 * then ordering) and hand it to the repository's paging call. GetListByWorkflowIdAsync returns
 * only unfinished approvals created within the last month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data;

namespace Ellevik.Services.Workflows;

/// <summary>
/// Represents Workflow approval service
/// </summary>
public class WorkflowApprovalService : IWorkflowApprovalService
{
    #region Fields

    private readonly IRepository<WorkflowApproval> _workflowApprovalRepository;
    /// <summary>
    /// Read only by GetPagedListAsync, which joins these per-user rows to approvals on
    /// WorkflowApprovalId.
    /// </summary>
    private readonly IRepository<WorkflowApprovalUser> _workflowApprovalUserRepository;

    #endregion

    #region Ctor

    public WorkflowApprovalService(
        IRepository<WorkflowApproval> workflowApprovalRepository,
        IRepository<WorkflowApprovalUser> workflowApprovalUserRepository)
    {
        this._workflowApprovalRepository = workflowApprovalRepository;
        this._workflowApprovalUserRepository = workflowApprovalUserRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Inserts an Approval
    /// </summary>
    /// <param name="entity">WorkflowApproval</param>
    public virtual async Task InsertAsync(WorkflowApproval entity)
    {
        // When Title is blank it is taken from Description, cut to 200 characters: a 350-character
        // description gives its first 200, a 120-character one is used whole. Description must be
        // non-null in that case.
        if (string.IsNullOrWhiteSpace(entity.Title))
            entity.Title = entity.Description.Length > 200 ? entity.Description.Substring(0, 200) : entity.Description;

        // Any Gid, flag or timestamp set by the caller is overwritten, so each new approval starts
        // unfinished, not canceled and not passed, with a fresh GUID.
        entity.Gid = Guid.NewGuid();
        entity.Canceled = false;
        entity.Finished = false;
        entity.Passed = false;
        entity.ModifiedUtc = System.DateTime.UtcNow;
        entity.CreatedUtc = System.DateTime.UtcNow;

        await _workflowApprovalRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updates the WorkflowApproval
    /// </summary>
    /// <param name="entity">WorkflowApproval</param>
    public virtual async Task UpdateAsync(WorkflowApproval entity)
    {
        await _workflowApprovalRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Deletes a WorkflowApproval
    /// </summary>
    /// <param name="entity">WorkflowApproval</param>
    public virtual async Task DeleteAsync(WorkflowApproval entity)
    {
        await _workflowApprovalRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// Gets a WorkflowApproval by id
    /// </summary>
    /// <param name="id">Workflow approval id</param>
    /// <returns>WorkflowApproval</returns>
    public virtual async Task<WorkflowApproval> GetEntityByIdAsync(int id)
    {
        return await _workflowApprovalRepository.GetByIdAsync(id, cache => null);
    }

    /// <summary>
    /// Get an workflowApproval by GUID
    /// </summary>
    /// <param name="workflowApprovalGuid">WorkflowApproval guid</param>
    /// <returns>WorkflowApproval</returns>
    public virtual async Task<WorkflowApproval> GetWorkflowApprovalByGuidAsync(Guid workflowApprovalGuid)
    {
        // An empty GUID returns null at once, without querying.
        if (workflowApprovalGuid == Guid.Empty)
            return null;

        // Ordering by Id means that if several rows share a Gid, the one with the lowest Id is
        // returned.
        var query = from wa in _workflowApprovalRepository.Table
                    where wa.Gid == workflowApprovalGuid
                    orderby wa.Id
                    select wa;

        var workflowApproval = await query.FirstOrDefaultAsync();

        return workflowApproval;
    }

    /// <summary>
    /// Gets a page of WorkflowApproval
    /// </summary>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>WorkflowApproval</returns>
    public virtual async Task<IPagedList<WorkflowApproval>> GetPageListByUserinfoIdAsync(int userinfoId, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue)
    {
        var query = _workflowApprovalRepository.Table;

        // A userinfoId of zero or less applies no user filter, so every approval is paged.
        if (userinfoId > 0)
        {
            query = query.Where(c => c.UserinfoId == userinfoId);
        }

        if (!string.IsNullOrWhiteSpace(searchText))
        {
            // Matches search text anywhere in Title, not in Description.
            query = query.Where(wa => wa.Title.Contains(searchText));
        }

        query = query.OrderByDescending(c => c.ModifiedUtc);

        // The selector ignores its input and returns the query built above, so filters and
        // newest-modified-first ordering are already applied when paging runs.
        return await _workflowApprovalRepository.GetAllPagedAsync(func => query, pageIndex, pageSize, getOnlyTotalCount: false);
    }

    /// <summary>
    /// Gets a page of WorkflowApproval
    /// </summary>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>WorkflowApproval</returns>
    public virtual async Task<IPagedList<WorkflowApproval>> GetPagedListAsync(int userinfoId, int workflowStatusId = 0, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue)
    {
        var query = _workflowApprovalRepository.Table;

        // Requested means every non-canceled approval where this user's approval-user row is still
        // unread, whatever its audit status.
        if (workflowStatusId == (int)WorkflowAuditStatus.Requested)
        {
            query = from wa in query
                    join wau in _workflowApprovalUserRepository.Table on wa.Id equals (int)wau.WorkflowApprovalId
                    where wa.Canceled == false &&
                        !wau.Read &&
                        wau.UserinfoId == userinfoId
                    select wa;
        }

        else if (workflowStatusId == (int)WorkflowAuditStatus.Pending)
        {
            // Pending matches the user's rows whose status is Pending, read or unread.
            query = from wa in query
                    join wau in _workflowApprovalUserRepository.Table on wa.Id equals (int)wau.WorkflowApprovalId
                    where wa.Canceled == false &&
                        wau.WorkflowAuditStatusId == workflowStatusId &&
                        wau.UserinfoId == userinfoId
                    select wa;
        }
        else if (workflowStatusId > (int)WorkflowAuditStatus.Pending && workflowStatusId < (int)WorkflowAuditStatus.Canceled)
        {
            query = from wa in query
                    join wau in _workflowApprovalUserRepository.Table on wa.Id equals (int)wau.WorkflowApprovalId
                    where wa.Canceled == (workflowStatusId == (int)WorkflowAuditStatus.Canceled) &&
                        wau.WorkflowAuditStatusId == workflowStatusId &&
                        wau.Read && 
                        wau.UserinfoId == userinfoId
                    select wa;
        }

        if (!string.IsNullOrWhiteSpace(searchText))
        {
            query = query.Where(wa => wa.Title.Contains(searchText));
        }

        query = query.OrderByDescending(c => c.ModifiedUtc);

        return await _workflowApprovalRepository.GetAllPagedAsync(func => query, pageIndex, pageSize, getOnlyTotalCount: false);
    }

    /// <summary>
    /// Gets a list of WorkflowApproval by workflowId and entityId
    /// </summary>
    /// <returns>Workflow approvals</returns>
    public virtual async Task<IList<WorkflowApproval>> GetListByWorkflowIdAsync(int workflowId, int entityId)
    {
        // Approvals created a month or more ago are left out even if still unfinished; AddMonths
        // keeps the same day-of-month where it exists.
        var limitDate = System.DateTime.UtcNow.AddMonths(-1);
        // Newest Id first, so the most recently inserted open approval for this workflow and
        // entity comes first.
        var query = from wa in _workflowApprovalRepository.Table
                    where !wa.Finished && wa.WorkflowId == workflowId && wa.EntityId == entityId
                    where wa.CreatedUtc > limitDate // tolerance to 1 months
                    orderby wa.Id descending
                    select wa;

        var workflowApprovals = await query.ToListAsync();

        return workflowApprovals;
    }

    #endregion
}
