/*
 * Maps the Advertising table with a required Gid and Title, an optional TargetUrl and Description,
 * and an AdvertisingTypeId column linked to AdvertisingType.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Ad;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Ad;

public class AdvertisingBuilder : EllevikEntityBuilder<Advertising>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(Advertising.Gid)).AsGuid().NotNullable()
            .WithColumn(nameof(Advertising.Title)).AsString(100).NotNullable()
            .WithColumn(nameof(Advertising.TargetUrl)).AsString(200).Nullable()
            .WithColumn(nameof(Advertising.Description)).AsString(800).Nullable()
            .WithColumn(nameof(Advertising.AdvertisingTypeId)).AsInt32()
            .ForeignKey<AdvertisingType>(null, null, Rule.Cascade);
    }
}
