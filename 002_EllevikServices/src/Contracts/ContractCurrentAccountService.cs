using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data;

namespace Ellevik.Services.Contracts;

public partial class ContractCurrentAccountService : IContractCurrentAccountService
{
    private readonly IRepository<ContractCurrentAccount> _contractCurrentAccountRepository;
    private readonly IRepository<Contract> _contractRepository;
    private readonly IRepository<CurrentAccount> _currentAccountRepository;
    private readonly IRepository<CurrentAccountType> _currentAccountTypeRepository;

    public ContractCurrentAccountService(
        IRepository<ContractCurrentAccount> contractCurrentAccountMappingRepository,
        IRepository<Contract> contractRepository,
        IRepository<CurrentAccount> currentAccountRepository,
        IRepository<CurrentAccountType> currentAccountTypeRepository)
    {
        _contractCurrentAccountRepository = contractCurrentAccountMappingRepository;
        _contractRepository = contractRepository;
        _currentAccountRepository = currentAccountRepository;
        _currentAccountTypeRepository = currentAccountTypeRepository;
    }

    /// <summary>
    /// Inserts
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractCurrentAccount"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task InsertAsync(ContractCurrentAccount entity)
    {
        //insert
        await _contractCurrentAccountRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updates
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractCurrentAccount"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task UpdateAsync(ContractCurrentAccount entity)
    {
        //update
        await _contractCurrentAccountRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Deletes
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractCurrentAccount"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task DeleteAsync(ContractCurrentAccount entity)
    {
        //delete
        await _contractCurrentAccountRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// GetEntityByIdAsync
    /// </summary>
    /// <param name="id">The id<see cref="int"/></param>
    /// <returns>The <see cref="Task{ContractCurrentAccount}"/></returns>
    public virtual async Task<ContractCurrentAccount> GetEntityByIdAsync(int id)
    {
        // The cache-key delegate always returns null, so no cache key is built for this lookup.
        return await _contractCurrentAccountRepository.GetByIdAsync(id, cache => { return null; });
    }

    /// <summary>
    /// GetListByCurrentAccountIdAsync
    /// </summary>
    /// <param name="currentAccountId">The currentAccountId<see cref="int"/></param>
    /// <returns>The <see cref="Task{IList{ContractCurrentAccount}}"/></returns>
    public virtual async Task<IList<ContractCurrentAccount>> GetListByCurrentAccountIdAsync(int currentAccountId)
    {
        // Ordered by Id. This and the two lists below include links marked Deleted, which only the
        // total filters out.
        return await _contractCurrentAccountRepository.Table.Where(c => c.CurrentAccountId == currentAccountId).OrderBy(c => c.Id).ToListAsync();
    }

    /// <summary>
    /// GetListByCurrentAccountIdsAsync
    /// </summary>
    /// <param name="currentAccountIds">The currentAccountIds<see cref="int[]"/></param>
    /// <returns>The <see cref="Task{IList{ContractCurrentAccount}}"/></returns>
    public virtual async Task<IList<ContractCurrentAccount>> GetListByCurrentAccountIdsAsync(int[] currentAccountIds)
    {
        // An empty id array matches nothing and gives an empty list.
        return await _contractCurrentAccountRepository.Table.Where(m => currentAccountIds.Contains(m.CurrentAccountId)).OrderBy(c => c.Id).ToListAsync();
    }

    /// <summary>
    /// GetListByContractIdAsync
    /// </summary>
    /// <param name="contractId">The contractId<see cref="int"/></param>
    /// <returns>The <see cref="Task{IList{ContractCurrentAccount}}"/></returns>
    public virtual async Task<IList<ContractCurrentAccount>> GetListByContractIdAsync(int contractId)
    {
        return await _contractCurrentAccountRepository.Table.Where(c => c.ContractId == contractId).OrderBy(c => c.Id).ToListAsync();
    }

    /// <summary>
    /// GetContractCurrentAccountTotalMoneyAsync
    /// </summary>
    /// <param name="storeId">The storeId<see cref="int"/></param>
    /// <param name="salesIds">The salesIds<see cref="int[]"/></param>
    /// <param name="startDateUtc">The startDateUtc<see cref="DateTime"/></param>
    /// <param name="endDateUtc">The endDateUtc<see cref="DateTime"/></param>
    /// <param name="customerId">The customerId<see cref="int"/></param>
    /// <param name="contractId">The contractId<see cref="int"/></param>
    /// <returns>The <see cref="Task{decimal}"/></returns>
    public virtual async Task<decimal> GetContractCurrentAccountTotalMoneyAsync(int storeId, int[] salesIds, DateTime startDateUtc, DateTime endDateUtc, int customerId = 0, int contractId = 0)
    {
        // Build the query
        var combinedQuery = _contractCurrentAccountRepository.Table
            .Where(m => m.CreatedUtc >= startDateUtc &&
                        m.CreatedUtc <= endDateUtc &&
                        !m.Deleted)
            .Join(_contractRepository.Table,
                cca => cca.ContractId,
                c => c.Id,
                (cca, c) => new { cca, c })
            .Where(combined => combined.c.StoreId == storeId)
            .Join(_currentAccountRepository.Table,
                combined => combined.cca.CurrentAccountId,
                ca => ca.Id,
                (combined, ca) => new { combined.cca, combined.c, ca })
            .Where(combined2 => salesIds.Contains(combined2.c.UserinfoId));

        // So far the rows are links created within startDateUtc to endDateUtc, both ends
        // inclusive, and not Deleted. Their contract must be in storeId with a UserinfoId in
        // salesIds, so an empty salesIds matches nothing. Inner joins drop links whose contract or
        // current account row is missing. A customerId of 0 or less skips the customer filter.
        if (customerId > 0)
        {
            combinedQuery = combinedQuery.Where(combined2 => combined2.ca.CustomerId == customerId);
        }

        // A contractId of 0 or less totals every matching contract rather than one.
        if (contractId > 0)
        {
            combinedQuery = combinedQuery.Where(combined2 => combined2.c.Id == contractId);
        }

        // only account types that return production
        combinedQuery = combinedQuery.Join(_currentAccountTypeRepository.Table,
            combined => combined.ca.CurrentAccountTypeId,
            cat => cat.Id,
            (combined, cat) => new { combined, cat })
        .Where(combined => combined.cat.ReturnProduction)
        .Select(m => m.combined);

        // Query to sum relevant Money values
        var query = combinedQuery.Select(combined => combined.ca.Type == (int)CurrentAccountType.Credit
            ? combined.cca.Money
            : (combined.ca.ToCurrentAccountId == null && combined.ca.Type == (int)CurrentAccountType.Debit ? -combined.cca.Money : 0));

        // Execute the query asynchronously
        var result = await Task.Run(() => query.Sum());

        // Only accounts whose type has ReturnProduction count. Credit rows add Money, Debit rows
        // with no ToCurrentAccountId subtract it, and all others, such as debits to another
        // account, add 0. Example: a credit of 100, a plain debit of 30 and a debit of 20 to
        // another account give 100 - 30 + 0 = 70. The synchronous Sum runs on a pool thread, and
        // its exceptions surface at the await.
        return result;
    }
}
