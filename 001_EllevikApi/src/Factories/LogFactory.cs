/*
 * Shapes stored log entries into the models for the log list grid and the log detail view. Both
 * methods turn the level into localized text, look up the user's real name from UserinfoId, and
 * convert the creation time from UTC to local time. As a result, the list and the detail view show
 * the same values for one entry.
 */
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.System;
using Ellevik.Core;
using Ellevik.Core.Domain.Logging;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Localization;

namespace Ellevik.Api.Factories
{
    /// <summary>
    /// Represents the Log factory implementation
    /// </summary>
    public class LogFactory : ILogFactory
    {
        #region Fields

        private readonly IUserinfoService _userinfoService;
        private readonly ILocalizationService _localizationService;

        #endregion

        #region Ctor

        public LogFactory(IUserinfoService userinfoService,
            ILocalizationService localizationService)
        {
            _userinfoService = userinfoService;
            _localizationService = localizationService;
        }

        #endregion

        #region Methods

        #region Log

        /// <summary>
        /// Prepare the log list model
        /// </summary>
        /// <param name="logPagedList">log paged list</param>
        /// <returns></returns>
        public async Task<LogPagedListModel> PrepareLogPagedListModelAsync(LogPagedListModel model, IPagedList<Log> logPagedList)
        {
            // Rows are built one at a time as dictionaries with camelCase keys; each row awaits a
            // localization call and a user lookup, so a page of 20 logs makes 20 of each.
            model.DataSource = await logPagedList.SelectAwait(async log =>
                new Dictionary<string, object>
                {
                    { "id", log.Id },
                    {
                        "logLevel", await _localizationService.GetLocalizedEnumAsync(log.LogLevel)
                    },
                    {
                        "shortMessage", log.ShortMessage
                    },
                    {
                        "ipAddress", log.IpAddress
                    },
                    {
                        "realname", (await _userinfoService.GetUserinfoByIdAsync(log?.UserinfoId ?? 0).GetAsync(m => m?.Realname)).ToPlaceHolderString("-")
                    },
                    {
                        "createdTime", log.CreatedUtc.ToLocalTime()
                    }
                }).ToListAsync();

            // Paging details are loaded after DataSource is filled, from the same paged list the
            // rows came from.
            model.LoadPagedList(logPagedList);

            return model;
        }

        /// <summary>
        /// Prepare the log detail model
        /// </summary>
        /// <param name="log">log</param>
        /// <returns></returns>
        public async Task<LogDetailModel> PrepareLogDetailModelAsync(LogDetailModel model, Log log)
        {
            model.Id = log.Id;
            model.LogLevel = await _localizationService.GetLocalizedEnumAsync(log.LogLevel);
            model.ShortMessage = log.ShortMessage;
            model.FullMessage = log.FullMessage;
            model.IpAddress = log.IpAddress;
            // A missing UserinfoId is looked up as id 0, the Realname selector tolerates a null
            // user, and "-" is handed to ToPlaceHolderString as the placeholder.
            model.Realname = (await _userinfoService.GetUserinfoByIdAsync(log?.UserinfoId ?? 0).GetAsync(m => m?.Realname)).ToPlaceHolderString("-");
            model.PageUrl = log.PageUrl;
            model.ReferrerUrl = log.ReferrerUrl;
            // ToLocalTime uses the server's time zone, not the viewer's.
            model.CreatedTime = log.CreatedUtc.ToLocalTime();

            return model;
        }

        #endregion

        #endregion
    }
}
