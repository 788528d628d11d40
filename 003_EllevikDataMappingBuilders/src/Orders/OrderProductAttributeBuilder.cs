using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Orders;
using Ellevik.Data.Extensions;
using Ellevik.Data.Mapping;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Data.Mapping.Builders.Orders;


/// <summary>
/// Represents an order product attribute value builder
/// </summary>
public class OrderProductAttributeBuilder : EllevikEntityBuilder<OrderProductAttributeValue>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Each row ties an order product to a ProductCategoryAttribute through ProductAttributeId,
        // whatever the column name suggests. AttributeValue may be null or hold up to 5000
        // characters.
        table
            .WithColumn(nameof(OrderProductAttributeValue.AttributeValue)).AsString(5000).Nullable()
            .WithColumn(nameof(OrderProductAttributeValue.OrderProductId)).AsInt32().ForeignKey<OrderProduct>()
            .WithColumn(nameof(OrderProductAttributeValue.ProductAttributeId)).AsInt32().ForeignKey<ProductCategoryAttribute>()
            ;
    }
}
