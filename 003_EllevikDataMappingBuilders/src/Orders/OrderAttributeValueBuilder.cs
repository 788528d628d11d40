using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Orders;
using Ellevik.Data.Extensions;
using Ellevik.Data.Mapping;

namespace Ellevik.Data.Mapping.Builders.Orders;


/// <summary>
/// Represents an order attribute value builder
/// </summary>
public class OrderAttributeValueBuilder : EllevikEntityBuilder<OrderAttributeValue>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Each value holds up to 500 characters of required text and points to its OrderAttribute
        // through AttributeId, so that attribute must exist first.
        table
            .WithColumn(nameof(OrderAttributeValue.Name)).AsString(500).NotNullable()
            .WithColumn(nameof(OrderAttributeValue.AttributeId)).AsInt32().ForeignKey<OrderAttribute>()
            ;
    }
}
