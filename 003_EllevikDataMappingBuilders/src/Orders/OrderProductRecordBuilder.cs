/*
 * Maps OrderProductRecord as key-value rows attached to an OrderProduct. Key is required and holds
 * up to 100 characters. Value uses int.MaxValue as its length and is nullable, so it may be empty
 * or hold long text. OrderProductId references the OrderProduct table.
 */
using FluentMigrator.Builders;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Orders;
using Ellevik.Data.Extensions;
using System.Data;
using OrderProduct = Ellevik.Core.Domain.Orders.OrderProduct;

namespace Ellevik.Data.Mapping.Builders.Orders
{
    public class OrderProductRecordBuilder : EllevikEntityBuilder<OrderProductRecord>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(OrderProductRecord.Key)).AsString(100).NotNullable()
                .WithColumn(nameof(OrderProductRecord.Value)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(OrderProductRecord.OrderProductId)).AsInt32().ForeignKey<OrderProduct>(null, null, Rule.Cascade);
        }

        #endregion
    }
}
