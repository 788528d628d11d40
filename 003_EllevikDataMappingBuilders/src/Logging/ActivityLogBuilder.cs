/*
 * Maps ActivityLog to a table with a required 50-character entity name, an optional comment of up
 * to 800 characters and an optional IP address.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Logging;

namespace Ellevik.Data.Mapping.Builders.Logging
{
    public class ActivityLogBuilder : EllevikEntityBuilder<ActivityLog>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(ActivityLog.EntityName)).AsString(50).NotNullable()
                .WithColumn(nameof(ActivityLog.Comment)).AsString(800).Nullable()
                .WithColumn(nameof(ActivityLog.IpAddress)).AsString(50).Nullable();
        }
    }
}
