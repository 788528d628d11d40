using FluentMigrator.Builders.Create.Table;
using Ellevik.Data.Mapping;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;

using Ellevik.Core.Domain.Contracts;
using Ellevik.Data.Extensions;
using Ellevik.Core.Domain.PM;

namespace Ellevik.Data.Mapping.Builders.PM;


/// <summary>
/// Represents a production product builder
/// </summary>
public class ProductionProductBuilder : EllevikEntityBuilder<ProductionProduct>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Links a production to a product. Each row pairs one production id with one product id,
        // and both referenced rows must already exist.
        table
            .WithColumn(nameof(ProductionProduct.ProductionId)).AsInt32().ForeignKey<Production>()
            .WithColumn(nameof(ProductionProduct.ProductId)).AsInt32().ForeignKey<Product>()
            ;
    }
}
