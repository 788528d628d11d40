/*
 * Serves system log data: column definitions for a log table, a paged and filtered log list, and
 * the detail of a single log entry. The list and detail actions fetch entries through ILogger and
 * hand them to ILogFactory, which fills the paged-list or detail model that is returned as JSON.
 * The column definitions are built in place, and one header text comes from ILocalizationService.
 */
using Ellevik.Api.Factories;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Models;
using Ellevik.Core.Domain.Logging;
using Ellevik.Services.Localization;
using Ellevik.Services.Logging;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Systems;

/// <summary>
///  系统日志
/// </summary>
[Route("api/systems/log")]
public class LogController : BaseAuthorizeController
{
    #region Fields

    private readonly ILogger _logger;
    private readonly ILocalizationService _localizationService;
    private readonly ILogFactory _logFactory;
    #endregion

    #region Ctor

    public LogController(ILogger logger,
        ILocalizationService localizationService,
        ILogFactory logFactory)
    {
        _logger = logger;
        _localizationService = localizationService;
        _logFactory = logFactory;
    }




    #endregion

    /// <summary>
    /// 绑定列表表头
    /// </summary>
    /// <returns></returns>
    [HttpGet("listpre")]
    public async Task<IActionResult> GetListPre(string type)
    {
        // Each entry's Field, Header and FieldType describe one column, and the columns keep this
        // order. createdTime is the only column typed as datetime.
        var tableOptions = new List<TableOptionsModel>();
        tableOptions.Add(new TableOptionsModel { Field = "logLevel", Header = "简短说明", FieldType = "text" });
        tableOptions.Add(new TableOptionsModel { Field = "shortMessage", Header = "简短说明", FieldType = "text" });
        tableOptions.Add(new TableOptionsModel { Field = "realname", Header = "用户姓名", FieldType = "text" });
        tableOptions.Add(new TableOptionsModel { Field = "ipAddress", Header = "IP地址", FieldType = "text" });
        // This header is the only one looked up through the localization service, under the
        // common.createdTime key. The other headers are fixed text.
        tableOptions.Add(new TableOptionsModel
        {
            Field = "createdTime",
            Header = await _localizationService.GetResourceAsync("common.createdTime"),
            FieldType = "datetime"
        });

        // The column list is wrapped in ApiResponses before it is serialised.
        var optionsModel = new ApiResponses<List<TableOptionsModel>>(tableOptions);
        return Json(optionsModel);
    }
    /// <summary>
    /// 日志列表
    /// </summary>
    /// <param name="type"></param>
    /// <param name="searchText"></param>
    /// <param name="page"></param>
    /// <param name="pageSize"></param>
    /// <returns></returns>
    [HttpGet("list")]
    public async Task<IActionResult> GetList(int type = 0, string searchText = "", int page = 1,
        int pageSize = 0)
    {
        var model = new LogPagedListModel
        {
            Page = page,
            PageSize = pageSize
        };
        // A type of 0 or below leaves the level filter null, so logs of every level are listed, as
        // with the default type=0. A positive type is cast directly to LogLevel, so it has to
        // equal the numeric value of a member of that enum.
        LogLevel? logLevel = null;
        if (type > 0) logLevel = (LogLevel)type;

        // The model's PageIndex and PageSize drive the query, together with searchText and the
        // optional level, rather than the raw page arguments.
        var logs = await _logger.GetPagedListAsync(null, null, searchText, logLevel, model.PageIndex,
            model.PageSize);


        // The factory turns the paged log entries into the list model that is returned.
        model = await _logFactory.PrepareLogPagedListModelAsync(model, logs);

        return Json(model);
    }


    /// <summary>
    /// 日志详情
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [HttpGet("detail/{id}")]
    public async Task<IActionResult> GetDetail(int id)
    {

        // An unknown id returns NotFound with an empty message key.
        var log = await _logger.GetLogByIdAsync(id);
        if (log == null)
        {
            return await ErrorAsync(ResponseCode.NotFound, "");
        }

        // The factory fills a new LogDetailModel from the entry.
        var model = await _logFactory.PrepareLogDetailModelAsync(new LogDetailModel(), log);
        return Json(model);
    }
}
