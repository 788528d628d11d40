/*
 * Maps Log to a table with a required 200-character short message and optional columns for the IP
 * address and for the page and referrer URLs.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Logging;

namespace Ellevik.Data.Mapping.Builders.Logging
{
    public class LogBuilder : EllevikEntityBuilder<Log>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(Log.ShortMessage)).AsString(200).NotNullable()
                .WithColumn(nameof(Log.IpAddress)).AsString(50).Nullable()
                .WithColumn(nameof(Log.PageUrl)).AsString(800).Nullable()
                .WithColumn(nameof(Log.ReferrerUrl)).AsString(800).Nullable();
        }
    }
}
