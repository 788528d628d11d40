/*
 * Maps FreightForwarder to one optional Name column.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Data.Mapping.Builders.Shipments
{
    /// <summary>
    /// FreightForwarder表构建器
    /// </summary>
    public class FreightForwarderBuilder : EllevikEntityBuilder<FreightForwarder>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Unlike the DeliveryType name, this Name allows NULL and up to 500 characters.
            table.WithColumn(nameof(FreightForwarder.Name)).AsString(500).Nullable();
        }
    }
}
