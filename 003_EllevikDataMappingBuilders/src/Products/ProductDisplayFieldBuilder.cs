using FluentMigrator.Builders.Create.Table;
using Ellevik.Data.Mapping;
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Products;


/// <summary>
/// Represents a product display field builder
/// </summary>
public class ProductDisplayFieldBuilder : EllevikEntityBuilder<ProductDisplayField>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Key is required and holds up to 50 characters. Width is stored as text of up to 20
        // characters, not as a number. Each field belongs to one product category.
        table
                .WithColumn(nameof(ProductDisplayField.Key)).AsString(50).NotNullable()
                .WithColumn(nameof(ProductDisplayField.Width)).AsString(20).Nullable()
                .WithColumn(nameof(ProductDisplayField.ProductCategoryId)).AsInt32().ForeignKey<ProductCategory>();
    }
}
