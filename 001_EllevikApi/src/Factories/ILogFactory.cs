using Ellevik.Api.Models.System;
using Ellevik.Core;
using Ellevik.Core.Domain.Logging;

namespace Ellevik.Api.Factories;

/// <summary>
/// The list model is built from a paged log list the caller has already queried. The detail model
/// is built from one log.
/// </summary>
public interface ILogFactory
{
    /// <summary>
    /// 准备日志列表模型数据
    /// </summary>
    /// <param name="model"></param>
    /// <param name="logPagedList"></param>
    /// <returns></returns>
    Task<LogPagedListModel> PrepareLogPagedListModelAsync(LogPagedListModel model, IPagedList<Log> logPagedList);

    /// <summary>
    /// 准备日志详情模型数据
    /// </summary>
    /// <param name="model"></param>
    /// <param name="log"></param>
    /// <returns></returns>
    Task<LogDetailModel> PrepareLogDetailModelAsync(LogDetailModel model, Log log);
}
