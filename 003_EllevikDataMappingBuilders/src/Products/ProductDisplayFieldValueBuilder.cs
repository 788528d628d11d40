using FluentMigrator.Builders.Create.Table;
using Ellevik.Data.Mapping;
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Products;


/// <summary>
/// Represents a product display field value builder
/// </summary>
public class ProductDisplayFieldValueBuilder : EllevikEntityBuilder<ProductDisplayFieldValue>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Value may be null or hold up to 5000 characters. ProductId must refer to an existing
        // product row.
        table
               .WithColumn(nameof(ProductDisplayFieldValue.Value)).AsString(5000).Nullable()
               .WithColumn(nameof(ProductDisplayFieldValue.ProductId)).AsInt32().ForeignKey<Product>();
    }
}
