using FluentMigrator.Builders.Create.Table;
using Ellevik.Data.Mapping;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;

using Ellevik.Core.Domain.Contracts;
using Ellevik.Data.Extensions;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.PM;

namespace Ellevik.Data.Mapping.Builders.PM;


/// <summary>
/// Represents a production type builder
/// </summary>
public class ProductionTypeBuilder : EllevikEntityBuilder<ProductionType>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Every production type needs a name of up to 100 characters and belongs to one product
        // category, so that category row has to exist first.
        table
            .WithColumn(nameof(ProductionType.ProductionTypeName)).AsString(100).NotNullable()
            .WithColumn(nameof(ProductionType.ProductCategoryId)).AsInt32().ForeignKey<ProductCategory>()
            ;
    }
}
