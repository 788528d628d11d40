/*
 * Wraps a CurrentAccountType repository with add, update, delete, lookup by id and two lists. Both
 * lists drop inactive types unless showHidden is true, and both sort by DisplayOrder then Id.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data;

namespace Ellevik.Services.Finance;

/// <summary>
/// 活期账户类型服务
/// </summary>
public class CurrentAccountTypeService : ICurrentAccountTypeService
{
    #region Field

    private readonly IRepository<CurrentAccountType> _bankTypeRepository;

    #endregion

    #region Ctor

    public CurrentAccountTypeService(IRepository<CurrentAccountType> bankTypeRepository)
    {
        _bankTypeRepository = bankTypeRepository;
    }

    #endregion

    #region CURD

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">实体类</param>
    public virtual async Task InsertAsync(CurrentAccountType entity)
    {
        await _bankTypeRepository.InsertAsync(entity);
    }

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">实体类</param>
    public virtual async Task UpdateAsync(CurrentAccountType entity)
    {
        await _bankTypeRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">实体类</param>
    public virtual async Task DeleteAsync(CurrentAccountType entity)
    {
        await _bankTypeRepository.DeleteAsync(entity);
    }

    #endregion

    #region GetById

    /// <summary>
    /// 根据id获取实体类
    /// </summary>
    /// <param name="id">实体类序列号</param>
    /// <returns></returns>
    public virtual async Task<CurrentAccountType> GetEntityByIdAsync(int id)
    {
        return await _bankTypeRepository.GetByIdAsync(id, cache => default);
    }

    #endregion

    #region GetList

    /// <summary>
    /// 获取分类列表
    /// </summary>
    /// <param name="isAccountIncome">是否收入</param>
    /// <param name="showHidden">是否展示隐藏</param>
    /// <returns>列表</returns>
    public virtual async Task<IList<CurrentAccountType>> GetListAsync(bool isAccountIncome, bool showHidden = false)
    {
        // Keeps only types whose IsAccountIncome matches the argument. A call with a single bool
        // binds to the one-parameter overload below, where that bool sets showHidden and no income
        // filter is applied, so pass both arguments to reach this method.
        var query = _bankTypeRepository.Table.Where(c => c.IsAccountIncome == isAccountIncome);

        if (!showHidden)
        {
            query = query.Where(c => c.Active);
        }

        //排序
        query = query.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id);

        // Sorting by Id after DisplayOrder gives types with equal DisplayOrder a fixed order.
        return await query.ToListAsync();
    }

    /// <summary>
    /// 获取分类列表不分是否收入
    /// </summary>
    /// <param name="showHidden">展示隐藏</param>
    public virtual async Task<IList<CurrentAccountType>> GetListAsync(bool showHidden = false)
    {
        // Same as the overload above but without the income filter, so income and expenditure
        // types come back together in one list.
        var query = _bankTypeRepository.Table;

        if (!showHidden)
        {
            query = query.Where(c => c.Active);
        }

        //排序
        query = query.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id);

        return await query.ToListAsync();
    }

    #endregion
}
