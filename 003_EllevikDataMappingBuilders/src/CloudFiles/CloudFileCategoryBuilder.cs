/*
 * Maps CloudFileCategory to two columns: a required Guid Gid and a required CloudFileCategoryName
 * of up to 50 characters, both set in the MapEntity override.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.CloudFiles;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.CloudFiles;

public class CloudFileCategoryBuilder : EllevikEntityBuilder<CloudFileCategory>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(CloudFileCategory.Gid))
            .AsGuid().NotNullable()
            .WithColumn(nameof(CloudFileCategory.CloudFileCategoryName))
            .AsString(50).NotNullable();
    }
}
