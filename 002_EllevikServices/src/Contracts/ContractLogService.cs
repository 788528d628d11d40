/*
 * Stores and reads contract log entries through a repository of ContractLog. Insert, update,
 * delete and get-by-id pass straight to the repository. The two list methods filter by contract
 * and sort newest first. InsertLogAsync builds an entry stamped with the current request's IP
 * address and the UTC time, then saves it through InsertAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data;
using Microsoft.AspNetCore.Http;

namespace Ellevik.Services.Contracts
{
    public partial class ContractLogService : IContractLogService
    {
        #region Fields

        private readonly IRepository<ContractLog> _contractLogRepository;
        private readonly IWebHelper _webHelper;

        #endregion

        #region Constructor

        public ContractLogService(IRepository<ContractLog> contractLogRepository, IWebHelper webHelper)
        {
            _contractLogRepository = contractLogRepository;
            _webHelper = webHelper;
        }

        #endregion Constructor

        #region Methods

        public virtual async Task InsertAsync(ContractLog entity)
        {
            await _contractLogRepository.InsertAsync(entity);
        }

        public virtual async Task UpdateAsync(ContractLog entity)
        {
            await _contractLogRepository.UpdateAsync(entity);
        }

        public virtual async Task DeleteAsync(ContractLog entity)
        {
            await _contractLogRepository.DeleteAsync(entity);
        }

        public virtual async Task<ContractLog> GetEntityByIdAsync(int id)
        {
            return await _contractLogRepository.GetByIdAsync(id, cache => default);
        }

        public virtual async Task<IList<ContractLog>> GetListAsync(int contractId)
        {
            // A contractId of zero or less skips the filter and returns logs of every contract.
            var contractLogs = _contractLogRepository.Table;

            //contract
            if (contractId > 0)
                contractLogs = contractLogs.Where(c => c.ContractId == contractId);

            //sorting
            contractLogs = contractLogs.OrderByDescending(c => c.Id);
            // Entries come back highest Id first.
            return await contractLogs.ToListAsync();
        }

        public virtual async Task<IPagedList<ContractLog>> GetPagedListAsync(int contractId, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue)
        {
            // Unlike GetListAsync, this contract filter always applies, so a contractId of 0
            // matches only rows whose ContractId is 0.
            var contractLogList = _contractLogRepository.Table.Where(cl => cl.ContractId == contractId);

            // Null, empty or whitespace-only search text adds no filter; otherwise FullMessage
            // must contain the text.
            if(!string.IsNullOrWhiteSpace(searchText))
                contractLogList = contractLogList.Where(cl => cl.FullMessage.Contains(searchText));

            // Sorting comes before paging, so page 0 holds the newest entries.
            contractLogList = contractLogList.OrderByDescending(cl => cl.CreatedUtc);

            // With the default pageSize of int.MaxValue, every match comes back in one page.
            return await contractLogList.ToPagedListAsync(pageIndex, pageSize);
        }

        /// <summary>
        /// Inserts a contract log.
        /// </summary>
        /// <param name="contractLogType">Contract log type.</param>
        /// <param name="contractId">Contract identifier.</param>
        /// <param name="userinfoId">User info identifier.</param>
        /// <param name="fullMessage">The full message.</param>
        /// <remarks>This will not log if the fullMessage is empty or just whitespace.</remarks>
        public virtual async Task InsertLogAsync(ContractLogType contractLogType, int contractId, int userinfoId, string fullMessage)
        {
            if (string.IsNullOrWhiteSpace(fullMessage))
                return;

            var contractLog = new ContractLog
            {
                ContractId = contractId,
                UserinfoId = userinfoId,
                ContractLogType = contractLogType,
                FullMessage = fullMessage,
                IpAddress = _webHelper.GetCurrentIpAddress(),
                CreatedUtc = DateTime.UtcNow
            };
            // Saving goes through the virtual InsertAsync, so an override of InsertAsync also
            // applies to entries built here.
            await InsertAsync(contractLog);
        }
        #endregion Methods
    }
}
