/*
 * Maps Brand to two required string columns, BrandName and BrandNo, each capped at 50 characters
 * and marked NotNullable.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Brands;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Brands;

public class BrandBuilder : EllevikEntityBuilder<Brand>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(Brand.BrandName))
            .AsString(50).NotNullable()
            .WithColumn(nameof(Brand.BrandNo))
            .AsString(50).NotNullable();
    }
}
