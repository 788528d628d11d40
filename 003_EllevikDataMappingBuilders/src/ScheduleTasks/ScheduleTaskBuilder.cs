/*
 * Maps ScheduleTask to two required text columns.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.ScheduleTasks;

namespace Ellevik.Data.Mapping.Builders.ScheduleTasks;

/// <summary>
/// ScheduleTask表结构
/// </summary>
public class ScheduleTaskBuilder : EllevikEntityBuilder<ScheduleTask>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Both columns take at most 200 characters and reject NULL, so a task needs a name and a
        // Type string before its row can be stored.
        table.WithColumn(nameof(ScheduleTask.ScheduleTaskName)).AsString(200).NotNullable()
        .WithColumn(nameof(ScheduleTask.Type)).AsString(200).NotNullable();
    }
}
