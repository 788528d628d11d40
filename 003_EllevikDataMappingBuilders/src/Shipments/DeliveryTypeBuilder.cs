/*
 * Maps DeliveryType to a single required Name column.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Data.Mapping.Builders.Shipments
{
    /// <summary>
    /// DeliveryType表构建器
    /// </summary>
    public class DeliveryTypeBuilder : EllevikEntityBuilder<DeliveryType>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Name is capped at 50 characters and cannot be NULL.
            table.WithColumn(nameof(DeliveryType.Name)).AsString(50).NotNullable();
        }
    }
}
