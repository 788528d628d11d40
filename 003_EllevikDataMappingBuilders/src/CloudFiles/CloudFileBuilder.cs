/*
 * Declares the CloudFile table's columns with FluentMigrator. It has a required Guid, optional
 * text fields of fixed lengths, and an integer column passed to the ForeignKey extension with
 * CloudFileCategory.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.CloudFiles;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.CloudFiles;

public class CloudFileBuilder : EllevikEntityBuilder<CloudFile>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Columns are added in the order of the WithColumn calls. The meta fields are short, 25 to
        // 50 characters. AllContent passes int.MaxValue as its length instead of a bounded size.
        table
            .WithColumn(nameof(CloudFile.Gid)).AsGuid().NotNullable()
            .WithColumn(nameof(CloudFile.Title)).AsString(100).Nullable()
            .WithColumn(nameof(CloudFile.ShortContent)).AsString(200).Nullable()
            .WithColumn(nameof(CloudFile.AllContent)).AsString(int.MaxValue).Nullable()
            .WithColumn(nameof(CloudFile.MetaTitle)).AsString(25).Nullable()
            .WithColumn(nameof(CloudFile.MetaKeywords)).AsString(25).Nullable()
            .WithColumn(nameof(CloudFile.MetaDescription)).AsString(50).Nullable()
            .WithColumn(nameof(CloudFile.CloudFileCategoryId)).AsInt32().ForeignKey<CloudFileCategory>();
    }
}
