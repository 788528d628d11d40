/*
 * Maps UrlRecord to two required strings of up to 50 characters each.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Seo;

namespace Ellevik.Data.Mapping.Builders.Seo;

/// <summary>
/// UrlRecord表结构
/// </summary>
public class UrlRecordBuilder : EllevikEntityBuilder<UrlRecord>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // A slug longer than 50 characters, or a missing entity name, does not fit these columns.
        table.WithColumn(nameof(UrlRecord.EntityName)).AsString(50).NotNullable()
            .WithColumn(nameof(UrlRecord.Slug)).AsString(50).NotNullable();
    }
}
