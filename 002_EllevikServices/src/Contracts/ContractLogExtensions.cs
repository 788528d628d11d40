using System;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Services.Contracts;

/// <summary>
/// Represents logger extensions
/// </summary>
public static class ContractLogExtensions
{
    #region Methods

    /// <summary>
    /// Log as information
    /// </summary>
    /// <param name="contractLogService">The <see cref="IContractLogService"/></param>
    /// <param name="contractId">The contractId<see cref="int"/></param>
    /// <param name="userinfoId">The userinfoId<see cref="int"/></param>
    /// <param name="fullMessage">The fullMessage<see cref="string"/></param>
    public static void Information(this IContractLogService contractLogService, int contractId, int userinfoId, string fullMessage)
    {
        // Always writes with the AdminArea log type, whatever the caller.
        FilteredLog(contractLogService, Core.Domain.Contracts.ContractLogType.AdminArea, contractId, userinfoId, fullMessage);
    }

    /// <summary>
    /// Additional actions with log entry created
    /// </summary>
    /// <param name="contractLogService">The <see cref="IContractLogService"/></param>
    /// <param name="contractLogType">The contractLogType<see cref="Core.Domain.Contracts.ContractLogType"/></param>
    /// <param name="contractId">The contractId<see cref="int"/></param>
    /// <param name="userinfoId">The userinfoId<see cref="int"/></param>
    /// <param name="fullMessage">The fullMessage<see cref="string"/></param>
    private static void FilteredLog(IContractLogService contractLogService, Core.Domain.Contracts.ContractLogType contractLogType, int contractId, int userinfoId, string fullMessage)
    {
        // The task is started but not awaited. Its first part (the caller's IP address) runs on
        // the request's thread; Information returns before the row is written, insert errors
        // never reach the caller, and entries from quick successive calls may be stored out of
        // order.
        _ = contractLogService.InsertLogAsync(contractLogType, contractId, userinfoId, fullMessage);
    }
    #endregion
}
