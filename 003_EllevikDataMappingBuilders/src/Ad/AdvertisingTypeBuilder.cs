/*
 * Maps AdvertisingType to a single required AdvertisingTypeName column of up to 50 characters, set
 * in MapEntity.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Ad;

namespace Ellevik.Data.Mapping.Builders.Ad;

public class AdvertisingTypeBuilder : EllevikEntityBuilder<AdvertisingType>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(AdvertisingType.AdvertisingTypeName)).AsString(50).NotNullable();
    }
}
