/*
 * Declares the ProgressPayment service contract: insert, update, delete, lookup by id, and a list
 * query whose showHidden flag defaults to false.
 */
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data.Extensions;
using Ellevik.Data;

namespace Ellevik.Services.Finance;

/// <summary>
/// ProgressPayment service
/// </summary>
public partial interface IProgressPaymentService
{
    Task InsertAsync(ProgressPayment entity);

    Task UpdateAsync(ProgressPayment entity);

    Task DeleteAsync(ProgressPayment entity);

    Task<ProgressPayment> GetEntityByIdAsync(int id);

    Task<IList<ProgressPayment>> GetListAsync(bool showHidden = false);
}
