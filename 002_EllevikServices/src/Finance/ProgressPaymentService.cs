/*
 * Wraps the ProgressPayment repository for inserts, updates, deletes, lookup by id and an unpaged
 * list ordered by DisplayOrder.
 */
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Caching;
using Ellevik.Data;
using Ellevik.Data.Extensions;

namespace Ellevik.Services.Finance;

/// <summary>
/// ProgressPayment service
/// </summary>
public class ProgressPaymentService : IProgressPaymentService
{
    #region Fields

    private IRepository<ProgressPayment> _progressPaymentRepository;

    #endregion

    #region Ctor

    public ProgressPaymentService(IRepository<ProgressPayment> progressPaymentRepository)
    {
        _progressPaymentRepository = progressPaymentRepository;
    }

    #endregion

    #region Methods

    public virtual async Task InsertAsync(ProgressPayment entity)
    {
        await _progressPaymentRepository.InsertAsync(entity);
    }

    public virtual async Task UpdateAsync(ProgressPayment entity)
    {
        await _progressPaymentRepository.UpdateAsync(entity);
    }

    public virtual async Task DeleteAsync(ProgressPayment entity)
    {
        await _progressPaymentRepository.DeleteAsync(entity);
    }

    public virtual async Task<ProgressPayment> GetEntityByIdAsync(int id)
    {
        // The key delegate passed to GetByIdAsync returns default for any cache argument.
        return await _progressPaymentRepository.GetByIdAsync(id, cache => default);
    }

    public virtual async Task<IList<ProgressPayment>> GetListAsync(bool showHidden = false)
    {
        var query = _progressPaymentRepository.Table;
        // With the default showHidden of false, only Active rows are returned; true returns
        // inactive ones as well.
        if (!showHidden)
            query = query.Where(c => c.Active);
        // Sorting is by DisplayOrder alone, so rows sharing a DisplayOrder come back in no fixed
        // relative order.
        query = query.OrderBy(c => c.DisplayOrder);

        return await query.ToListAsync();
    }

    #endregion
}
