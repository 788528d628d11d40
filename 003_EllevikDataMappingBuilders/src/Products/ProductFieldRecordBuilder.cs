using FluentMigrator.Builders.Create.Table;
using Ellevik.Data.Mapping;
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Products;


/// <summary>
/// Represents a product field record builder
/// </summary>
public class ProductFieldRecordBuilder : EllevikEntityBuilder<ProductFieldRecord>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Each record belongs to one product. Key is required and holds up to 50 characters, while
        // Value (500) and Description (200) may be null. Longer text does not fit these columns.
        table
                .WithColumn(nameof(ProductFieldRecord.Key)).AsString(50).NotNullable()
                .WithColumn(nameof(ProductFieldRecord.Value)).AsString(500).Nullable()
                .WithColumn(nameof(ProductFieldRecord.Description)).AsString(200).Nullable()
                .WithColumn(nameof(ProductFieldRecord.ProductId)).AsInt32().ForeignKey<Product>();
                
    }
}
