using Ellevik.Core.Domain;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Reports;
using Ellevik.Data;

namespace Ellevik.Services.Reports;

public partial class YearMonthStatRecordService : IYearMonthStatRecordService
{
    private readonly IRepository<YearMonthStatRecord> _yearMonthStatRecordRepository;
    private readonly IRepository<YearMonthStat> _yearMonthStatRepository;

    public YearMonthStatRecordService(IRepository<YearMonthStatRecord> yearMonthStatRecordRepository,
        IRepository<YearMonthStat> yearMonthStatRepository)
    {
        _yearMonthStatRecordRepository = yearMonthStatRecordRepository;
        _yearMonthStatRepository = yearMonthStatRepository;
    }

    /// <summary>
    /// Create entity
    /// </summary>
    /// <returns></returns>
    public virtual async Task InsertAsync(YearMonthStatRecord entity)
    {
        await _yearMonthStatRecordRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Update entity
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public virtual async Task UpdateAsync(YearMonthStatRecord entity)
    {
        await _yearMonthStatRecordRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Insert or Update entity
    /// </summary>
    /// <returns></returns>
    public virtual async Task InsertOrUpdateAsync(int yearMonthStatId, string statType, int assoId, string key, decimal value)
    {
        // The match covers all four parts of a record's identity. Ordering by Id means that if
        // duplicates exist, the lowest-Id row is the one updated.
        var query = from ymsr in _yearMonthStatRecordRepository.Table
                    where ymsr.YearMonthStatId == yearMonthStatId && ymsr.StatType == statType && ymsr.AssoId == assoId && ymsr.Key == key
                    orderby ymsr.Id
                    select ymsr;
        if (query.Any())
        {
            var yearMonthStatRecord = await query.FirstOrDefaultAsync();
            // A write happens only when the value differs, so recalculating an unchanged figure
            // issues no update.
            if (yearMonthStatRecord.Value != value)
            {
                yearMonthStatRecord.Value = value;
                await UpdateAsync(yearMonthStatRecord);
            }
        }
        else
        {
            // No matching row exists, so the record is created with the given value.
            var yearMonthStatRecord = new YearMonthStatRecord()
            {
                YearMonthStatId = yearMonthStatId,
                StatType = statType,
                AssoId = assoId,
                Key = key,
                Value = value
            };
            await InsertAsync(yearMonthStatRecord);
        }
    }

    /// <summary>
    /// Delete entity
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public virtual async Task DeleteAsync(YearMonthStatRecord entity)
    {
        await _yearMonthStatRecordRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// Get entity by entity identifier
    /// </summary>
    /// <param name="id">Entity identifier</param>
    /// <returns>attribute</returns>
    public virtual async Task<YearMonthStatRecord> GetEntityByIdAsync(int id)
    {
        return await _yearMonthStatRecordRepository.GetByIdAsync(id, cache => null);
    }

    /// <summary>
    /// Get entity list by condition
    /// </summary>
    /// <param name="yearMonthStatId">The identifier of YearMonthStat</param>
    /// <param name="statType">The type of stat date</param>
    /// <param name="assoId">The identifier of associated entity</param>
    /// <param name="key">The identifier of key</param>
    /// <returns>YearMonthStatRecord</returns>
    public virtual async Task<IList<YearMonthStatRecord>> GetListAsync(int yearMonthStatId, string statType = "", int assoId = 0, string key = "")
    {
        // Only yearMonthStatId is required. An empty statType, an empty key, or an assoId of zero
        // or below leaves that filter off.
        var query = _yearMonthStatRecordRepository.Table.Where(ymsr => ymsr.YearMonthStatId == yearMonthStatId);
        
        if (!string.IsNullOrEmpty(statType))
        {
            query = query.Where(ymsr => ymsr.StatType == statType);
        }

        if (assoId > 0)
        {
            query = query.Where(ymsr => ymsr.AssoId == assoId);
        }
        
        if (!string.IsNullOrEmpty(key))
        {
            query = query.Where(ymsr => ymsr.Key == key);
        }

        // Results are ordered by Id, so callers see rows in insertion order of their identifiers.
        query = query.OrderBy(ymsr => ymsr.Id);

        return await query.ToListAsync();
    }
    
    /// <summary>
    /// Get entity list by condition
    /// </summary>
    /// <param name="storeId"></param>
    /// <param name="year"></param>
    /// <param name="month"></param>
    /// <param name="salesId"></param>
    /// <param name="statType"></param>
    /// <param name="assoIds"></param>
    /// <returns></returns>
    public virtual async Task<IList<YearMonthStatRecord>> GetRecordListAsync(int storeId, int year, int month, int salesId = 0, string statType = "", int[] assoIds = null)
    {
        // If salesId equal 0, select all sales data of corresponding month,
        // and if salesId not equal 0, select the sales data of the specified person of the corresponding month
        var query = from ymsr in _yearMonthStatRecordRepository.Table
                    join yms in _yearMonthStatRepository.Table on ymsr.YearMonthStatId equals yms.Id
                    where yms.StoreId == storeId && yms.Year == year && yms.Month == month && (yms.SalesId == salesId || salesId == 0)
                    select ymsr;

        if (!string.IsNullOrEmpty(statType))
        {
            query = query.Where(ymsr => ymsr.StatType == statType);
        }

        if (assoIds != null && assoIds.Length > 0)
        {
            query = query.Where(ymsr => assoIds.Contains(ymsr.AssoId));
        }

        // A salesId of 0 matches stats for every salesperson, including stats stored with SalesId
        // 0. These results carry no ordering, unlike GetListAsync.
        return await query.ToListAsync();
    }
}
