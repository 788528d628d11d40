/*
 * Returns one page of a contract's log entries, filtered by searchText. The contract is resolved
 * from its Gid, with NotFound if it is missing. The service is queried with the PageIndex and
 * PageSize that the paged model derives from page and pageSize. Each entry becomes a dictionary
 * row holding its type description, message, user name and local time. The paged result is then
 * loaded into the model and returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Contracts;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Contracts;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers
{
    [Route("api/contract/log")]
    public class ContractLogController: BaseAuthorizeController
    {
        #region

        private readonly IContractLogService _contractLogService;
        private readonly IContractService _contractService;
        private readonly IUserinfoService _userinfoService;

        #endregion

        #region

        public ContractLogController(IContractLogService contractLogService, 
            IContractService contractService, 
            IUserinfoService userinfoService)
        {
            this._contractLogService = contractLogService;
            this._contractService = contractService;
            this._userinfoService = userinfoService;
        }

        #endregion

        #region API

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string contractGid, string searchText = "", int page = 1, int pageSize = 0)
        {
            var contract = await _contractService.GetContractByGuidAsync(contractGid.ToGuid());
            if (contract == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }

            var model = new ContractLogPagedListModel() { Page = page, PageSize = pageSize };
            var contractLogs = await _contractLogService.GetPagedListAsync(contract.Id, searchText, model.PageIndex, model.PageSize);

            // The rows are built before LoadPagedList receives the service's paged result, and the
            // projection awaits a user lookup for each entry.
            model.DataSource = (await contractLogs.SelectAwait(
                async contractLog =>
                {
                    var dataItemDictionary = new Dictionary<string, object>();
                    dataItemDictionary.Add("contractLogType", contractLog.ContractLogType.GetDescription());
                    dataItemDictionary.Add("fullMessage", contractLog.FullMessage);
                    // The null-conditional gives a null realname when no user is found, instead of
                    // failing the whole page.
                    dataItemDictionary.Add("realname", (await _userinfoService.GetUserinfoByIdAsync(contractLog.UserinfoId))?.Realname);
                    // ToLocalTime converts the stored UTC time to the server's local time zone.
                    dataItemDictionary.Add("createdTime", contractLog.CreatedUtc.ToLocalTime());

                    return dataItemDictionary;
                }).ToListAsync())
                .ToList();
            model.LoadPagedList(contractLogs);

            return Json(model);
        }

        #endregion

    }
}
