/*
 * Serves logistics records: thin insert, update, delete and lookup wrappers over the logistics
 * repository, plus filtered queries built up step by step on an IQueryable. Contracts or the
 * freight-forwarder mapping table are joined in only when a filter needs them. Guid and number
 * lookups return null on empty input without querying. New logistics numbers come from a sequence
 * group keyed by the current UTC year and month. Receivable freight totals multiply each record's
 * freight by its contract's rate.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Directory;
using Ellevik.Data;
using Ellevik.Services.Common;
using Ellevik.Services.Common.Parameters;
using Ellevik.Services.Contracts;
using Ellevik.Services.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Services.Directory;

namespace Ellevik.Services.Shipments
{
    public class LogisticsService : ILogisticsService
    {
        private readonly IRepository<Logistics> _logisticsRepository;
        private readonly IRepository<LogisticsFreightForwarder> _logisticsFreightForwarderMappingRepository;
        private readonly IRepository<Contract> _contractRepository;
        /// <summary>
        /// Used only to draw the next counter value when generating a logistics number.
        /// </summary>
        private readonly ISequenceNumberService _sequenceNumberService;

        public LogisticsService(IRepository<Logistics> logisticsRepository,
            IRepository<LogisticsFreightForwarder> logisticsFreightForwarderMappingRepository,
            IRepository<Contract> contractRepository,
            ISequenceNumberService sequenceNumberService)
        {
            _logisticsRepository = logisticsRepository;
            _logisticsFreightForwarderMappingRepository = logisticsFreightForwarderMappingRepository;
            _contractRepository = contractRepository;
            _sequenceNumberService = sequenceNumberService;
        }

        public virtual async Task InsertAsync(Logistics entity)
        {
            await _logisticsRepository.InsertAsync(entity);
        }

        public virtual async Task UpdateAsync(Logistics entity)
        {
            await _logisticsRepository.UpdateAsync(entity);
        }

        public virtual async Task DeleteAsync(Logistics entity)
        {
            await _logisticsRepository.DeleteAsync(entity);
        }

        public virtual async Task<Logistics> GetEntityByIdAsync(int id)
        {
            // The cache lambda returns default for every call rather than building a key from the
            // id.
            return await _logisticsRepository.GetByIdAsync(id, cache => default);
        }

        public virtual async Task<Logistics> GetLogisticsByGuidAsync(Guid logisticsGuid)
        {
            if (logisticsGuid == Guid.Empty)
            {
                return null;
            }

            // Yields null when no record carries this guid.
            return await _logisticsRepository.Table.Where(l => l.Gid == logisticsGuid).FirstOrDefaultAsync();
        }

        public virtual async Task<Logistics> GetLogisticsByNoAsync(string logisticsNo)
        {
            if (String.IsNullOrEmpty(logisticsNo))
            {
                return null;
            }

            // Returns the first record whose number matches exactly, or null when none does.
            return await _logisticsRepository.Table.Where(l => l.LogisticsNo.Equals(logisticsNo)).FirstOrDefaultAsync();
        }

        public virtual async Task<IPagedList<Logistics>> GetPagedListAsync(int userinfoId = 0, int[] logisticsStatusIds = null, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue)
        {
            var query = _logisticsRepository.Table;

            // Zero or a negative id means no user filter, and a null status array means no status
            // filter; an empty array matches no rows at all.
            if (userinfoId > 0)
            {
                query = query.Where(m => m.UserinfoId == userinfoId);
            }

            if (logisticsStatusIds != null)
            {
                query = query.Where(m => logisticsStatusIds.Contains(m.LogisticsStatusId));
            }

            //only search by logistics no, contract no and contract batch
            if (!String.IsNullOrWhiteSpace(searchText))
            {
                // This is an inner join on ContractId, so once search text is given, logistics
                // whose contract row is missing drop out of the result.
                query = from c in query
                        join c2 in _contractRepository.Table on c.ContractId equals c2.Id
                        where c.LogisticsNo.Contains(searchText) ||
                        c2.ContractNo.Contains(searchText) ||
                        c2.ContractBatch.Contains(searchText)
                        select c;
            }

            // Most recently modified records come first, which keeps page contents stable between
            // calls.
            query = query.OrderByDescending(c => c.ModifiedUtc);

            // The lambda ignores its input and hands the repository the already-filtered query.
            // The default pageSize of int.MaxValue puts every match on one page.
            return await _logisticsRepository.GetAllPagedAsync(func => query, pageIndex, pageSize);
        }

        public virtual async Task<IList<Logistics>> GetListAsync(int contractId, bool onlyShipped = false)
        {
            var query = _logisticsRepository.Table;

            // A contractId of zero or less returns logistics for every contract.
            if (contractId > 0)
            {
                query = query.Where(m => m.ContractId == contractId);
            }

            if (onlyShipped)
            {
                // This relies on the numeric order of LogisticsStatus, where every status from
                // Shipped onward is treated as shipped.
                query = query.Where(l => l.LogisticsStatusId >= (int)LogisticsStatus.Shipped);
            }
            query = query.OrderBy(m => m.CreatedUtc);

            return await query.ToListAsync();
        }

        public virtual async Task<IList<Logistics>> GetListByContractIdsAsync(int[] contractIds)
        {
            // Records come back oldest first by creation time.
            var query = _logisticsRepository.Table.Where(m => contractIds.Contains(m.ContractId)).OrderBy(m => m.CreatedUtc);
            return await query.ToListAsync();
        }

        public virtual async Task<IList<Logistics>> GetCompletedListAsync(DateTime? startDate, DateTime? endDate, int freightForwarderId = 0)
        {
            var query = _logisticsRepository.Table.Where(l => l.LogisticsStatusId == (int)LogisticsStatus.Completed);

            // The date range is applied only when both bounds are given; a single bound is
            // ignored. Both ends are inclusive.
            if (startDate != null && endDate != null)
            {
                query = query.Where(l => l.ShippingDate >= startDate && l.ShippingDate <= endDate);
            }

            if (freightForwarderId > 0)
            {
                // The mapping table is joined on LogisticsId, and only the logistics side of each
                // pair is kept, so the list stays a list of Logistics.
                query = query.Join(_logisticsFreightForwarderMappingRepository.Table, l => l.Id, lff => lff.LogisticsId,
                    (l, lff) => new { l, lff }).Where(joined => joined.lff.FreightForwarderId ==
                        freightForwarderId)
                    .Select(joined => joined.l);
            }

            query = query.OrderBy(l => l.OrderShipDate);

            return await query.ToListAsync();
        }

        public virtual async Task<IList<Logistics>> GetListByClearingStatusAsync(int freightForwarderId, LogisticsClearingStatus logisticsClearingStatus)
        {
            // The enum is cast to its int value to match the stored column.
            var query = _logisticsRepository.Table.Where(l => l.LogisticsClearingStatusId == (int)logisticsClearingStatus);

            if (freightForwarderId > 0)
            {
                query = query.Join(_logisticsFreightForwarderMappingRepository.Table, l => l.Id, lff => lff.LogisticsId,
                    (l, lff) => new { l, lff }).Where(joined => joined.lff.FreightForwarderId ==
                        freightForwarderId)
                    .Select(joined => joined.l);
            }

            query = query.OrderBy(l => l.OrderShipDate);
            return await query.ToListAsync();
        }

        public virtual async Task<string> GenerateNewLogisticsNoAsync(string firstLetter = "")
        {
            // Year and month select both the sequence group and the two code letters, so numbering
            // restarts in each new group.
            var year = DateTime.UtcNow.Year;
            var month = DateTime.UtcNow.Month;
            var sequenceNumberKeyGroup = EllevikSequenceNumberDefaults.LogisticsSequenceNumberKeyGroup(year, month);
            var sequenceNumber = await _sequenceNumberService.TakeANumberAsync(sequenceNumberKeyGroup);
            // For example, with firstLetter "S" and sequence 7, the result is "S", then the year
            // code, then the month code, then "0007". The "0000" format pads to four digits, and
            // larger values print in full.
            var logisticsNo = firstLetter + CommonHelper.OneLetterYearCode(year) + CommonHelper.OneLetterMonthCode(month) + sequenceNumber.ToString("0000");
            return logisticsNo;
        }

        public virtual async Task<IList<Logistics>> GetListByCountryIdAsync(int countryId, DateTime startDate, DateTime endDate)
        {
            // Keeps logistics at or past Arrived whose shipping date lies inclusively within the
            // range. The join then limits them to non-deleted contracts in the given country.
            var query = _logisticsRepository.Table.Where(l => l.LogisticsStatusId >= (int)LogisticsStatus.Arrived).Where(l => l.ShippingDate >= startDate && l.ShippingDate <= endDate);
            return await query.Join(_contractRepository.Table, l => l.ContractId, c => c.Id, (l, c) => new { l, c })
                .Where(joined => !joined.c.Deleted && joined.c.CountryId == countryId)
                .Select(joined => joined.l).ToListAsync();
        }

        public virtual async Task<decimal> GetMonthlyReceivableFreight(int storeId, DateTime startDate, DateTime endDate,
            int salesId = 0, int customerId = 0, int contractId = 0)
        {
            // A zero for storeId, salesId, customerId or contractId disables that filter, because
            // the "or id == 0" branch is true for every row.
            var query = _logisticsRepository.Table.Join(_contractRepository.Table, l => l.ContractId, c => c.Id, (l, c) => new { l, c })
                .Where(joined => joined.l.LogisticsStatusId >= (int)LogisticsStatus.Shipped
                && joined.l.LoadingDate >= startDate && joined.l.LoadingDate <= endDate
                && (joined.c.UserinfoId == salesId || salesId == 0)
                && (joined.c.StoreId == storeId || storeId == 0)
                && (joined.c.CustomerId == customerId || customerId == 0)
                && (joined.c.Id == contractId || contractId == 0))
                .Select(joined => Math.Round(joined.l.ReceivableFreight *
                    joined.c.Rate, 2));
            // The synchronous Sum runs on a thread-pool task, so this method stays awaitable.
            var task = Task.Run(() => query.Sum());
            var result = await task;
            // The total is rounded to two places again, after the per-row rounding.
            return Math.Round(result, 2);
        }
    }
}
