/*
 * Wraps the Discount repository for inserts, updates, deletes and lookup by id. It reads discounts
 * ordered by Id, either as one full list or as a paged list.
 */
using Ellevik.Core.Domain.Discounts;
using Ellevik.Core.Caching;
using Ellevik.Data;
using Ellevik.Data.Extensions;
using Ellevik.Core;

namespace Ellevik.Services.Discounts;

/// <summary>
/// Discount service
/// </summary>
public class DiscountService : IDiscountService
{
    #region Fields

    private IRepository<Discount> _discountRepository;

    #endregion

    #region Ctor

    public DiscountService(IRepository<Discount> discountRepository)
    {
        _discountRepository = discountRepository;
    }

    #endregion

    #region Methods

    public virtual async Task InsertAsync(Discount entity)
    {
        await _discountRepository.InsertAsync(entity);
    }

    public virtual async Task UpdateAsync(Discount entity)
    {
        await _discountRepository.UpdateAsync(entity);
    }

    public virtual async Task DeleteAsync(Discount entity)
    {
        await _discountRepository.DeleteAsync(entity);
    }

    public virtual async Task<Discount> GetEntityByIdAsync(int id)
    {
        // The key delegate passed to GetByIdAsync returns default for any cache argument.
        return await _discountRepository.GetByIdAsync(id, cache => default);
    }

    public virtual async Task<IList<Discount>> GetListAsync(bool showHidden = false)
    {
        // Reads every discount row into one in-memory list in Id order, so a large table comes
        // back whole.
        return await _discountRepository.Table.OrderBy(c => c.Id).ToListAsync();
    }

    public virtual async Task<IPagedList<Discount>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
    {
        var query = _discountRepository.Table;
        // Ordering by Id keeps page contents consistent between calls while the table is
        // unchanged.
        query = query.OrderBy(c => c.Id);

        // The lambda ignores its argument and returns the ordered query above.
        return await _discountRepository.GetAllPagedAsync(func => query, pageIndex, pageSize);
    }

    #endregion
}
