/*
 * Stores, fetches, filters and numbers current-account records through a CurrentAccount
 * repository. It uses the CurrentAccountType repository only to join type data during list
 * filtering, and the sequence-number service only to build account numbers. The paged list starts
 * from non-deleted rows and narrows the query one filter at a time, applying each filter only when
 * its argument is set. It then sorts the query and hands it to the repository for paging.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data;
using Ellevik.Services.Common;
using Ellevik.Services.Common.Parameters;

namespace Ellevik.Services.Finance;

/// <summary>
/// 活期账户服务
/// </summary>
public class CurrentAccountService : ICurrentAccountService
{
    #region Field

    private readonly IRepository<CurrentAccount> _currentAccountRepository;
    /// <summary>
    /// Read only in GetPagedListAsync, for the join on the account type's IncomeExpenditureTypeId.
    /// </summary>
    private readonly IRepository<CurrentAccountType> _currentAccountTypeRepository;
    private readonly ISequenceNumberService _sequenceNumberService;

    #endregion

    #region Ctor

    public CurrentAccountService(IRepository<CurrentAccount> currentAccountRepository,
        IRepository<CurrentAccountType> currentAccountTypeRepository,
        ISequenceNumberService sequenceNumberService)
    {
        _currentAccountRepository = currentAccountRepository;
        _currentAccountTypeRepository = currentAccountTypeRepository;
        _sequenceNumberService = sequenceNumberService;
    }

    #endregion

    #region CURD

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <param name="deleted">是否从回收站转入的</param>
    public virtual async Task InsertAsync(CurrentAccount entity, bool deleted = false)
    {
        // A record with zero Money is dropped silently: the method returns without inserting and
        // without setting Gid or CreatedUtc, so the caller cannot tell whether a row was written.
        if (entity.Money == default)
        {
            return;
        }

        entity.Gid = Guid.NewGuid();
        // The caller's deleted flag is stored as given, and rows saved with true are left out of
        // GetPagedListAsync.
        entity.Deleted = deleted;
        entity.CreatedUtc = DateTime.UtcNow;

        await _currentAccountRepository.InsertAsync(entity);
    }

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">实体类</param>
    public virtual async Task UpdateAsync(CurrentAccount entity)
    {
        await _currentAccountRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">实体类</param>
    public virtual async Task DeleteAsync(CurrentAccount entity)
    {
        await _currentAccountRepository.DeleteAsync(entity);
    }

    #endregion

    #region GetById

    /// <summary>
    /// 根据id获取实体类
    /// </summary>
    /// <param name="id">实体类序列号</param>
    /// <returns></returns>
    public virtual async Task<CurrentAccount> GetEntityByIdAsync(int id)
    {
        return await _currentAccountRepository.GetByIdAsync(id, cache => default);
    }

    /// <summary>
    /// 根据guid获取实体类
    /// </summary>
    /// <param name="currentAccountGuid">实体类guid</param>
    /// <returns></returns>
    public virtual async Task<CurrentAccount> GetCurrentAccountByGuidAsync(Guid currentAccountGuid)
    {
        if (currentAccountGuid == Guid.Empty) return null;

        // Ordering by Id makes the result deterministic: if several rows share the Gid, the lowest
        // Id wins, and no match gives null.
        return await _currentAccountRepository.Table.Where(ca => ca.Gid == currentAccountGuid).OrderBy(ca => ca.Id).FirstOrDefaultAsync();
    }

    #endregion

    #region GetList

    /// <summary>
    /// 获取分类分页列表
    /// </summary>
    /// <param name="pageIndex">分页号</param>
    /// <param name="pageSize">分页数</param>
    /// <returns>分页列表</returns>
    public virtual async Task<IPagedList<CurrentAccount>> GetPagedListAsync(int currentAccountTypeId = default, int bankId = default, int? customerId = 0, decimal minMoney = default, decimal maxMoney = default,
        DateTime? startDate = default, DateTime? endDate = default, int userinfoId = default, int[] salesIds = default, bool isContractIncome = false, int status = default, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue, SortType sortType = SortType.CreatedOnDesc)
    {
        // Every later step narrows this query, and a zero or default argument leaves its filter
        // off.
        var query = _currentAccountRepository.Table.Where(ca => ca.Deleted == false);

        if (currentAccountTypeId > 0)
        {
            query = query.Where(ca => ca.CurrentAccountTypeId == currentAccountTypeId);
        }

        if (bankId > default(int))
        {
            query = query.Where(ca => ca.BankId == bankId);
        }

        if (customerId.HasValue && customerId > 0)
        {
            // The customer filter also requires SalesId > 0, so that customer's rows with SalesId
            // 0 are not returned.
            query = query.Where(ca => ca.CustomerId == customerId && ca.SalesId > 0);
        }

        // Applied only when maxMoney is positive, with both bounds inclusive: minMoney 100 and
        // maxMoney 500 keep 100 and 500 but not 500.01, while maxMoney 0 ignores minMoney
        // entirely.
        if (maxMoney > default(decimal))
        {
            query = query.Where(ca => ca.Money >= minMoney && ca.Money <= maxMoney);
        }

        if (startDate.HasValue && endDate.HasValue)
        {
            // Both dates are required, and the range is half-open, so a row created exactly at
            // endDate is excluded.
            query = query.Where(ca => ca.CreatedUtc >= startDate && ca.CreatedUtc < endDate);
        }

        if (userinfoId > default(int))
        {
            query = query.Where(ca => ca.UserinfoId == userinfoId);
        }

        if (isContractIncome)
        {
            // This is an inner join, so rows whose CurrentAccountTypeId has no matching type are
            // dropped as well.
            query = from ca in query
                    join cat in _currentAccountTypeRepository.Table
                            on ca.CurrentAccountTypeId equals cat.Id
                    where cat.IncomeExpenditureTypeId == 21
                    select ca;
        }

        // With status 1, only rows with SalesId 0 are kept. Status 2 keeps rows whose SalesId is
        // in salesIds, or all rows when salesIds is null. Statuses 3 and 4 do the same and also
        // require CompleteAllotment false or true. Status 99 needs membership in salesIds, with no
        // null fallback. Any other value also lets SalesId 0 rows through.
        switch (status)
        {
            case 1:
                query = query.Where(ca => ca.SalesId == default);
                break;
            case 2:
                query = query.Where(ca => salesIds.Contains(ca.SalesId) || salesIds == default);
                break;
            case 3:
                query = query.Where(ca => (salesIds.Contains(ca.SalesId) || salesIds == default) && ca.CompleteAllotment == false);
                break;
            case 4:
                query = query.Where(ca => (salesIds.Contains(ca.SalesId) || salesIds == default) && ca.CompleteAllotment == true);
                break;
            case 99:
                query = query.Where(ca => salesIds.Contains(ca.SalesId));
                break;
            default:
                query = query.Where(ca => salesIds.Contains(ca.SalesId) || salesIds == default || ca.SalesId == default);
                break;
        }

        //查询内容
        if (!string.IsNullOrWhiteSpace(searchText))
        {
            query = query.Where(ca => ca.CurrentAccountNumber.Contains(searchText) || ca.Description.Contains(searchText));
        }

        // Any sort type other than the two Id orders falls back to newest CreatedUtc first, with
        // Id descending breaking ties so pages stay stable.
        query = sortType switch
        {
            SortType.IdAsc => query.OrderBy(c => c.Id),
            SortType.IdDesc => query.OrderByDescending(c => c.Id),
            _ => query.OrderByDescending(c => c.CreatedUtc).ThenByDescending(ca => ca.Id),
        };

        // The lambda ignores its input and returns the query built above, and the default pageSize
        // of int.MaxValue puts every match on one page.
        return await _currentAccountRepository.GetAllPagedAsync(func => query, pageIndex, pageSize);
    }

    #endregion

    #region Other

    /// <summary>
    /// 生成银行流水号
    /// </summary>
    /// <param name="firstLetter">首字母</param>
    /// <returns></returns>
    public virtual async Task<string> GenerateCurrentAccountNumberAsync(string firstLetter = "")
    {
        var year = DateTime.UtcNow.Year;
        var month = DateTime.UtcNow.Month;

        // The key group comes from the UTC year and month, so each month draws numbers from its
        // own counter.
        var keyGroup = EllevikSequenceNumberDefaults.CurrentAccountSequenceNumberKeyGroup(year, month);
        var number = await _sequenceNumberService.TakeANumberAsync(keyGroup);

        // The result is the prefix, the two-digit year, the two-digit month and the number padded
        // to four digits, so prefix "B" with number 42 gives "B", four date digits, then "0042". A
        // number above 9999 prints in full and makes the string longer.
        return firstLetter + DateTime.UtcNow.ToString("yy") + DateTime.UtcNow.ToString("MM") + number.ToString("0000");
    }

    #endregion
}
