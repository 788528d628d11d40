/*
 * Wraps a PaymentMethod repository with add, update, delete, lookup by id, and a list that hides
 * inactive methods unless showHidden is true.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data;

namespace Ellevik.Services.Finance;

/// <summary>
/// 支付方式服务
/// </summary>
public class PaymentMethodService : IPaymentMethodService
{
    #region Field

    private readonly IRepository<PaymentMethod> _paymentMethodRepository;

    #endregion

    #region Ctor

    public PaymentMethodService(IRepository<PaymentMethod> paymentMethodRepository)
    {
        _paymentMethodRepository = paymentMethodRepository;
    }

    #endregion

    #region CURD

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">实体类</param>
    public virtual async Task InsertAsync(PaymentMethod entity)
    {
        await _paymentMethodRepository.InsertAsync(entity);
    }

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">实体类</param>
    public virtual async Task UpdateAsync(PaymentMethod entity)
    {
        await _paymentMethodRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">实体类</param>
    public virtual async Task DeleteAsync(PaymentMethod entity)
    {
        await _paymentMethodRepository.DeleteAsync(entity);
    }

    #endregion

    #region GetById

    /// <summary>
    /// 根据id获取实体类
    /// </summary>
    /// <param name="id">实体类序列号</param>
    /// <returns></returns>
    public virtual async Task<PaymentMethod> GetEntityByIdAsync(int id)
    {
        return await _paymentMethodRepository.GetByIdAsync(id, cache => default);
    }

    #endregion

    #region GetList

    /// <summary>
    /// 获取分类列表
    /// </summary>
    /// <param name="showHidden">是否展示隐藏</param>
    /// <returns>列表</returns>
    public virtual async Task<IList<PaymentMethod>> GetListAsync(bool showHidden = false)
    {
        var query = _paymentMethodRepository.Table;

        // With showHidden false only Active methods are kept, while true returns every row.
        if (!showHidden)
        {
            query = query.Where(c => c.Active);
        }

        //排序
        query = query.OrderBy(c => c.DisplayOrder);

        // The list is sorted by DisplayOrder alone, so methods sharing a DisplayOrder come back in
        // whatever order the database returns. This differs from the CurrentAccountType lists,
        // which also sort by Id.
        return await query.ToListAsync();
    }

    #endregion
}
