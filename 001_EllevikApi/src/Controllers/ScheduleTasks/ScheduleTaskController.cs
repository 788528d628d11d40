/*
 * Exposes scheduled tasks to the admin client through four endpoints: a column layout for the task
 * grid, the task list with times converted from UTC to local, a manual run by id, and a
 * form-posted run by task type. Both run endpoints load the task through the schedule task service
 * and hand it to the task runner, each with its own combination of runner flags. RunNow turns any
 * failure into an error response. RunTask reports only a missing task and lets runner exceptions
 * propagate.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Framework.Mvc.Filters;
using Ellevik.Services.Localization;
using Ellevik.Services.ScheduleTasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;

namespace Ellevik.Api.Controllers.ScheduleTasks;

[Route("api/scheduletasks/scheduletask")]
public class ScheduleTaskController : BaseAuthorizeController
{
    #region Fields

    private readonly IScheduleTaskService _scheduleTaskService;
    private readonly IScheduleTaskRunner _taskRunner;
    private readonly ILocalizationService _localizationService;

    #endregion

    #region Ctor

    public ScheduleTaskController(IScheduleTaskService scheduleTaskService,
        IScheduleTaskRunner taskRunner,
        ILocalizationService localizationService)
    {
        _scheduleTaskService = scheduleTaskService;
        _taskRunner = taskRunner;
        _localizationService = localizationService;
    }

    #endregion

    /// <summary>
    /// 任务列表预加载.
    /// </summary>
    /// <returns></returns>
    [HttpGet("listpre")]
    public async Task<IActionResult> GetListPre()
    {
        // Each entry describes one grid column, and list order is column order. Field names match
        // the GetList properties (Name as name, and so on), and FieldType tells the client how to
        // render the value.
        var tableOptions = new List<TableOptionsModel>
        {
            new TableOptionsModel
            {
                // Only this header is localized; the other headers are fixed strings.
                Field = "name",
                Header = await _localizationService.GetResourceAsync("common.name"),
                FieldType = "text",
            },
        };
        tableOptions.Add(new TableOptionsModel
        {
            Field = "seconds",
            Header = "间隔时间(秒)",
            FieldType = "number"
        });

        tableOptions.Add(new TableOptionsModel
        {
            Field = "enabled",
            Header = "已启用",
            FieldType = "boole"
        });

        tableOptions.Add(new TableOptionsModel
        {
            Field = "stopOnError",
            Header = "错误停止",
            FieldType = "boole"
        });

        tableOptions.Add(new TableOptionsModel
        {
            Field = "lastStartTime",
            Header = "最后开始时间",
            FieldType = "datetime"
        });

        tableOptions.Add(new TableOptionsModel
        {
            Field = "lastEndTime",
            Header = "最后结束时间",
            FieldType = "datetime"
        });

        tableOptions.Add(new TableOptionsModel
        {
            Field = "lastSuccessTime",
            Header = "最后成功时间",
            FieldType = "datetime"
        });

        var model = new
        {
            tableOptions
        };
        return Json(model);
    }

    /// <summary>
    /// 获取任务列表
    /// </summary>
    /// <returns></returns>
    [HttpGet("list")]
    public async Task<IActionResult> GetList()
    {
        // The false argument is passed as is. Each task is projected to an anonymous object so
        // only these fields, with local times, reach the client.
        var taskModels = (await _scheduleTaskService.GetAllTasksAsync(false))
            .Select(m => new
            {
                Id = m.Id,
                Name = m.ScheduleTaskName,
                Seconds = m.Seconds,
                Enabled = m.Enabled,
                StopOnError = m.StopOnError,
                LastStartTime = CommonHelper.UtcDateTimeToToLocalTime(m.LastStartUtc),
                LastEndTime = CommonHelper.UtcDateTimeToToLocalTime(m.LastEndUtc),
                LastSuccessTime = CommonHelper.UtcDateTimeToToLocalTime(m.LastSuccessUtc)
            });
        return Json(taskModels);
    }

    /// <summary>
    /// 手动执行任务
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [HttpGet("runnow")]
    public async Task<IActionResult> RunNow(int id)
    {
        try
        {
            // A missing id becomes an ArgumentException so it falls into the same catch and is
            // reported as InternalServerError with its message.
            var task = await _scheduleTaskService.GetTaskByIdAsync(id)
                      ?? throw new ArgumentException("Schedule task cannot be loaded", nameof(id));
            await _taskRunner.ExecuteAsync(task, true, true, false);
            return Success();
        }
        catch (Exception exc)
        {
            return await ErrorAsync(ResponseCode.InternalServerError, exc.Message);
        }
    }

    /// <summary>
    /// Takes taskType from a form field and skips antiforgery validation; an unknown type returns
    /// NotFound with an empty message.
    /// </summary>
    [HttpPost("runtask")]
    [Authorize(true)]
    [IgnoreAntiforgeryToken]
    public virtual async Task<IActionResult> RunTask([FromForm] string taskType)
    {
        var task = await _scheduleTaskService.GetTaskByTypeAsync(taskType);
        if (task == null)
        {
            return await ErrorAsync(ResponseCode.NotFound, "");
        }

        // Unlike RunNow, this action has no catch, so exceptions from the runner leave it
        // unhandled.
        await _taskRunner.ExecuteAsync(task, false, false, true);
        return Success();
    }
}
