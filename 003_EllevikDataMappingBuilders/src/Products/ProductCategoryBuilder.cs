/*
 * Lists the ProductCategory table's columns for the FluentMigrator create-table expression given
 * to MapEntity. Gid, SystemName and Name must be present. The labels, SKU fields, description and
 * product number prefix are optional strings, and ProductNameEnable is a flag with a default.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Data.Mapping;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Data.Mapping.Builders.Products;


/// <summary>
/// Product category builder
/// </summary>
public class ProductCategoryBuilder : EllevikEntityBuilder<ProductCategory>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {

        // ProductNameEnable defaults to true, so an insert that omits it stores true. Any string
        // longer than its declared length, for example a ProductNoPre over 10 characters, does not
        // fit its column.
        table
            .WithColumn(nameof(ProductCategory.Gid)).AsGuid().NotNullable()
            .WithColumn(nameof(ProductCategory.SystemName)).AsString(50).NotNullable()
            .WithColumn(nameof(ProductCategory.Name)).AsString(50).NotNullable()
            .WithColumn(nameof(ProductCategory.Description)).AsString(5000).Nullable()
            .WithColumn(nameof(ProductCategory.ProductNoLabel)).AsString(50).Nullable()
            .WithColumn(nameof(ProductCategory.ProductNameEnable)).AsBoolean().WithDefaultValue(true)
            .WithColumn(nameof(ProductCategory.Sku)).AsString(100).Nullable()
            .WithColumn(nameof(ProductCategory.WeightSku)).AsString(100).Nullable()
            .WithColumn(nameof(ProductCategory.WeightLabel)).AsString(50).Nullable()
            .WithColumn(nameof(ProductCategory.NetWeightLabel)).AsString(50).Nullable()
            .WithColumn(nameof(ProductCategory.ProductSizeSku)).AsString(100).Nullable()
            .WithColumn(nameof(ProductCategory.ProductNoPre)).AsString(10).Nullable()
            ;
    }
}
