using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Orders;
using Ellevik.Data.Extensions;
using Ellevik.Data.Mapping;

namespace Ellevik.Data.Mapping.Builders.Orders;


/// <summary>
/// Represents an order attribute builder
/// </summary>
public class OrderAttributeBuilder : EllevikEntityBuilder<OrderAttribute>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Name and Key are both required and hold up to 50 characters each. This table has no
        // foreign keys.
        table
            .WithColumn(nameof(OrderAttribute.Name)).AsString(50).NotNullable()
            .WithColumn(nameof(OrderAttribute.Key)).AsString(50).NotNullable()
             ;
    }
}
