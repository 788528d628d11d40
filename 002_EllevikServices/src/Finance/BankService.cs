/*
 * Stores, changes, removes and fetches bank accounts through the repository. The list method
 * applies an optional text filter and orders the results by Id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data;

namespace Ellevik.Services.Finance;

/// <summary>
/// 银行账户服务
/// </summary>
public partial class BankService : IBankService
{
    #region Fields

    private readonly IRepository<Bank> _bankRepository;

    #endregion

    #region Ctor

    public BankService(IRepository<Bank> bankRepository)
    {
        _bankRepository = bankRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 插入
    /// </summary>
    public virtual async Task InsertAsync(Bank entity)
    {
        await _bankRepository.InsertAsync(entity);
    }

    /// <summary>
    /// 更新
    /// </summary>
    public virtual async Task UpdateAsync(Bank entity)
    {
        await _bankRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// 删除
    /// </summary>
    public virtual async Task DeleteAsync(Bank entity)
    {
        await _bankRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// 获取
    /// </summary>
    public virtual async Task<Bank> GetEntityByIdAsync(int id)
    {
        return await _bankRepository.GetByIdAsync(id, cache => default);
    }

    /// <summary>
    /// 获取集合（银行表无创建人与删除标记列，userinfoId、showHidden 不参与筛选）
    /// </summary>
    public virtual async Task<IList<Bank>> GetListAsync(int userinfoId, string searchText = "", bool showHidden = false)
    {
        var query = _bankRepository.Table;

        // Whitespace-only text means no filter. Otherwise a row matches if the text appears in
        // either the bank name or the account, so "12" matches an account "4412" even if the name
        // lacks it.
        if (!string.IsNullOrWhiteSpace(searchText))
            query = query.Where(b => b.BankName.Contains(searchText) || b.BankAccount.Contains(searchText));

        // Ordering by Id keeps the list stable across calls; with no matches it is empty, not
        // null.
        return await query.OrderBy(b => b.Id).ToListAsync();
    }

    #endregion
}
