using System.Linq.Expressions;
using Ellevik.Core;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data;

namespace Ellevik.Services.Shipments;

/// <summary>
/// LogisticsFreightForwarder mapping service
/// </summary>
public class LogisticsFreightForwarderMappingService : ILogisticsFreightForwarderMappingService
{
    #region Fields

    private readonly IRepository<LogisticsFreightForwarder> _logisticsFreightForwarderMappingRepository;
    private readonly IRepository<Logistics> _logisticsRepository;

    #endregion

    #region Ctor

    public LogisticsFreightForwarderMappingService(IRepository<LogisticsFreightForwarder> logisticsFreightForwarderMappingRepository
        , IRepository<Logistics> logisticsRepository
        )
    {
        _logisticsFreightForwarderMappingRepository = logisticsFreightForwarderMappingRepository;
        _logisticsRepository = logisticsRepository;
    }

    #endregion

    #region Methods

    #region CRUD methods

    /// <summary>
    /// Inserts the LogisticsFreightForwarder mapping
    /// </summary>
    /// <param name="entity">LogisticsFreightForwarder mapping</param>
    public virtual async Task InsertAsync(LogisticsFreightForwarder entity)
    {
        await _logisticsFreightForwarderMappingRepository.InsertAsync(entity, true);
    }
    
    /// <summary>
    /// Deletes the LogisticsFreightForwarder mappings that are no longer selected and inserts the new ones
    /// </summary>
    /// <param name="logisticsId">Logistics Id</param>
    /// <param name="freightForwarderIds"> FreightForwarder Ids</param>
    /// <param name="currencyId"> CurrencyId</param>
    /// <param name="currencyIdOfInland"> CurrencyIdOfInland</param>
    public virtual async Task InsertOrUpdateAsync(int logisticsId, int[] freightForwarderIds, int currencyId,int currencyIdOfInland)
    {
        var originalLogisticsFreightForwarderMappingList = (await GetListAsync(logisticsId)).ToList();

        //Delete the values that are no longer selected
        foreach (var originalLogisticsFreightForwarderMapping in originalLogisticsFreightForwarderMappingList)
        {
            // An empty freightForwarderIds removes every mapping of this shipment. A null array
            // throws here.
            if (!freightForwarderIds.Contains(originalLogisticsFreightForwarderMapping.FreightForwarderId))
            {
                await DeleteAsync(originalLogisticsFreightForwarderMapping);
            }
        }

        //insert only new values
        foreach (var freightForwarderId in freightForwarderIds)
        {

            // Forwarders that were already mapped are left alone and keep their existing
            // CurrencyId and CurrencyIdOfInland. Only new mappings take currencyId and
            // currencyIdOfInland.
            if (originalLogisticsFreightForwarderMappingList.Find(lff => lff.FreightForwarderId == freightForwarderId) == null)
            {
                await InsertAsync(new LogisticsFreightForwarder
                {
                    LogisticsId = logisticsId, FreightForwarderId = freightForwarderId
                    , CurrencyId = currencyId, CurrencyIdOfInland = currencyIdOfInland
                });
            }
        }

    }

    /// <summary>
    /// Updates the LogisticsFreightForwarder mapping
    /// </summary>
    /// <param name="entity">LogisticsFreightForwarder mapping</param>
    public virtual async Task UpdateAsync(LogisticsFreightForwarder entity)
    {
        await _logisticsFreightForwarderMappingRepository.UpdateAsync(entity, true);
    }
    /// <summary>
    /// Deletes the LogisticsFreightForwarder mapping
    /// </summary>
    /// <param name="entity">LogisticsFreightForwarder mapping</param>
    public virtual async Task DeleteAsync(LogisticsFreightForwarder entity)
    {
        await _logisticsFreightForwarderMappingRepository.DeleteAsync(entity, true);
    }

    /// <summary>
    /// Gets a LogisticsFreightForwarder mapping by LogisticsFreightForwarder mapping identifier
    /// </summary>
    /// <param name="id">LogisticsFreightForwarder mapping identifier</param>
    /// <returns>LogisticsFreightForwarder mapping</returns>
    public virtual async Task<LogisticsFreightForwarder> GetEntityByIdAsync(int id)
    {
        return await _logisticsFreightForwarderMappingRepository.GetByIdAsync(id, cache =>
        {
            return default;
        }, true, false);
    }

    /// <summary>
    /// Gets a LogisticsFreightForwarder mapping by logistics and freight forwarder
    /// </summary>
    public virtual async Task<LogisticsFreightForwarder> GetLogisticsFreightForwarderMappingAsync(int logisticsId, int freightForwarderId)
    {
        // If several mappings share this shipment and forwarder, ordering by Id returns the oldest
        // one. Null is returned when none match.
        return await _logisticsFreightForwarderMappingRepository.Table.Where(lff => lff.LogisticsId == logisticsId && lff.FreightForwarderId == freightForwarderId)
            .OrderBy(lff => lff.Id)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets the LogisticsFreightForwarder mappings by logistics id
    /// </summary>
    public virtual async Task<IList<LogisticsFreightForwarder>> GetListAsync(int logisticsId)
    {
        return await _logisticsFreightForwarderMappingRepository.Table.Where(lff => lff.LogisticsId == logisticsId)
            .OrderBy(lff => lff.Id)
            .ToListAsync();
    }

    /// <summary>
    /// Gets the LogisticsFreightForwarder mappings by FreightForwarder id and logistics ids
    /// </summary>
    public virtual async Task<IList<LogisticsFreightForwarder>> GetListAsync(int freightForwarderId,int[] logisticsIds, bool onlyNothing =false)
    {
        // An empty logisticsIds array yields an empty list.
        var query = _logisticsFreightForwarderMappingRepository.Table.Where(lff => logisticsIds.Contains(lff.LogisticsId));
        // A freightForwarderId of zero or below means every forwarder is included.
        if (freightForwarderId > 0)
        {
            query = query.Where(lff => lff.FreightForwarderId == freightForwarderId);
        }

        if (onlyNothing) //NotClearance clearing status
        {
            // The inner join also drops mappings whose shipment row cannot be found.
            query = from lff in query
                    join l in _logisticsRepository.Table on lff.LogisticsId equals l.Id
                    where l.LogisticsClearingStatusId == (int)LogisticsClearingStatus.NotClearance
                    select lff;
        }

        query = query.OrderBy(lff => lff.Id);

        return  await query.ToListAsync();
    }

    /// <summary>
    /// Gets the mappings of Completed shipments under a contract. Unlike the other list methods, the
    /// result has no fixed order.
    /// </summary>
    public virtual async Task<IList<LogisticsFreightForwarder>> GetListByContractIdAsync(int contractId)
    {
        var query = from lff in _logisticsFreightForwarderMappingRepository.Table
                    join l in _logisticsRepository.Table on lff.LogisticsId equals l.Id
                    where l.ContractId == contractId && 
                    l.LogisticsStatusId == (int)LogisticsStatus.Completed
                    select lff;
        return await query.ToListAsync();
    }
    
    /// <summary>
    /// Gets all LogisticsFreightForwarder mappings
    /// </summary>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="showHidden">A value indicating whether to show hidden records</param>
    /// <returns>LogisticsFreightForwarder mappings</returns>
    public virtual async Task<IPagedList<LogisticsFreightForwarder>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
    {
        // With the default pageSize of int.MaxValue, the first page holds every mapping in Id
        // order.
        return await _logisticsFreightForwarderMappingRepository.Table
            .OrderBy(lff => lff.Id).ToPagedListAsync(pageIndex, pageSize, false);
    }

    #endregion

    #endregion
}
