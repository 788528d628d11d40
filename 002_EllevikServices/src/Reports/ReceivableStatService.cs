/*
 * Stores and reads receivable statistics rows through one repository. The insert, update, delete
 * and by-id methods hand the entity or id straight to it, while the two lookups filter rows by
 * year, month and sales id, and one of them also narrows to a single store.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Reports;
using Ellevik.Data;

namespace Ellevik.Services.Reports;

/// <summary>
/// 应收账款统计服务
/// </summary>
public partial class ReceivableStatService : IReceivableStatService
{
    #region Fields

    private readonly IRepository<ReceivableStat> _receivableStatRepository;

    #endregion

    #region Ctor

    public ReceivableStatService(IRepository<ReceivableStat> receivableStatRepository)
    {
        _receivableStatRepository = receivableStatRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 添加
    /// </summary>
    public virtual async Task InsertAsync(ReceivableStat entity)
    {
        await _receivableStatRepository.InsertAsync(entity);
    }

    /// <summary>
    /// 修改
    /// </summary>
    public virtual async Task UpdateAsync(ReceivableStat entity)
    {
        await _receivableStatRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// 删除
    /// </summary>
    public virtual async Task DeleteAsync(ReceivableStat entity)
    {
        await _receivableStatRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// 查询单个
    /// </summary>
    public virtual async Task<ReceivableStat> GetEntityByIdAsync(int id)
    {
        return await _receivableStatRepository.GetByIdAsync(id, cache => default);
    }

    /// <summary>
    /// 获取门店、年月、业务员对应的统计行（0 为合计行）
    /// </summary>
    public virtual async Task<ReceivableStat> GetReceivableStatAsync(int storeId, int year, int month, int salesId = 0)
    {
        // Only the first match by ascending Id is returned, so if duplicate rows exist for the
        // same store, month and sales id, the oldest one wins. With no match the result is null.
        return await _receivableStatRepository.Table
            .Where(rs => rs.StoreId == storeId && rs.Year == year && rs.Month == month && rs.SalesId == salesId)
            .OrderBy(rs => rs.Id)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// 获取年月、业务员对应的各门店统计行
    /// </summary>
    public virtual async Task<IList<ReceivableStat>> GetListAsync(int year, int month, int salesId = 0)
    {
        // Leaving salesId out matches rows whose SalesId is 0, not every salesperson. The list
        // comes back in store order.
        return await _receivableStatRepository.Table
            .Where(rs => rs.Year == year && rs.Month == month && rs.SalesId == salesId)
            .OrderBy(rs => rs.StoreId)
            .ToListAsync();
    }

    #endregion
}
