/*
 * Hands out running numbers per key group and stores each issued number as its own SequenceNumber
 * row, besides plain insert, update, delete, lookup and paged listing. TakeANumberAsync lowercases
 * the group, reads the row with the highest Id in it, adds one to its Number and inserts a new row
 * recording the current user and UTC time, so the table keeps a history of issued numbers instead
 * of one counter. A static SemaphoreSlim shared by every instance in the process serialises that
 * read-then-insert, so two callers in the same process cannot read the same last number.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Data;

namespace Ellevik.Services.Common;

/// <summary>
/// SequenceNumber service
/// </summary>
public class SequenceNumberService : ISequenceNumberService
{
    #region Fields

    private readonly IRepository<SequenceNumber> _sequenceNumberRepository;
    private readonly IWorkContext _workContext;
    /// <summary>
    /// Static with a single slot, so it is shared by all service instances in the process and lets
    /// one caller at a time take a number.
    /// </summary>
    private static readonly SemaphoreSlim _takeNumberLock = new SemaphoreSlim(1, 1);

    #endregion

    #region Ctor

    public SequenceNumberService(IRepository<SequenceNumber> sequenceNumberRepository,
        IWorkContext workContext)
    {
        _sequenceNumberRepository = sequenceNumberRepository;
        _workContext = workContext;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Inserts an sequenceNumber
    /// </summary>
    /// <param name="sequenceNumber">SequenceNumber</param>
    public virtual async Task InsertSequenceNumberAsync(SequenceNumber sequenceNumber)
    {
        await _sequenceNumberRepository.InsertAsync(sequenceNumber);
    }

    /// <summary>
    /// Updates the sequenceNumber
    /// </summary>
    /// <param name="sequenceNumber">SequenceNumber</param>
    public virtual async Task UpdateSequenceNumberAsync(SequenceNumber sequenceNumber)
    {
        await _sequenceNumberRepository.UpdateAsync(sequenceNumber);
    }

    /// <summary>
    /// Delete sequenceNumber
    /// </summary>
    /// <param name="sequenceNumber">SequenceNumber</param>
    public virtual async Task DeleteSequenceNumberAsync(SequenceNumber sequenceNumber)
    {
        await _sequenceNumberRepository.DeleteAsync(sequenceNumber);
    }

    /// <summary>
    /// Gets an sequenceNumber
    /// </summary>
    /// <param name="sequenceNumberId">SequenceNumber identifier</param>
    /// <returns>SequenceNumber</returns>
    public virtual async Task<SequenceNumber> GetSequenceNumberByIdAsync(int sequenceNumberId)
    {
        return await _sequenceNumberRepository.GetByIdAsync(sequenceNumberId, _ => default);
    }

    /// <summary>
    /// Gets SequenceNumber collection
    /// </summary>
    /// <param name="keyGroup">Key group</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>SequenceNumber collection</returns>
    public virtual async Task<IPagedList<SequenceNumber>> GetPagedListAsync(string keyGroup,
        int pageIndex = 0, int pageSize = int.MaxValue)
    {
        // Matches keyGroup exactly as given; rows written by TakeANumberAsync carry the lower-case
        // group, so that form is needed to list them. Newest rows come first.
        return await _sequenceNumberRepository.Table.Where(sn => sn.KeyGroup.Equals(keyGroup))
            .OrderByDescending(sn => sn.Id).ToPagedListAsync(pageIndex, pageSize);
    }


    public virtual async Task<int> TakeANumberAsync(string keyGroup)
    {
        // 转换为小写
        keyGroup = keyGroup.ToLower();
        // The user is read before the lock is taken; with no current user the row gets UserinfoId
        // 0.
        var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();
        var number = 0;
        // The lock spans both the query for the last number and the insert of the next one, so no
        // other caller can read in between.
        await _takeNumberLock.WaitAsync();
        try
        {
            var query = _sequenceNumberRepository.Table.Where(sn => sn.KeyGroup.Equals(keyGroup))
                .OrderByDescending(sn => sn.Id);
            // A group with no rows starts from 0, so its first number is 1; if the latest row
            // holds 41, the next is 42.
            if (query.Any())
            {
                // The base is the Number of the row with the highest Id, not the highest Number in
                // the group.
                number = query.FirstOrDefault().Number;
            }

            number++;
            var sequenceNumber = new SequenceNumber()
            {
                KeyGroup = keyGroup,
                Number = number,
                UserinfoId = currentUserinfo?.Id ?? 0,
                CreatedUtc = DateTime.UtcNow
            };
            await InsertSequenceNumberAsync(sequenceNumber);
            // Returning inside try still runs the finally block, so the lock is released after the
            // insert.
            return number;
        }
        finally
        {
            // Releasing in finally keeps an exception from the query or insert from leaving the
            // lock held and blocking every later caller.
            _takeNumberLock.Release();
        }
    }
    #endregion
}
