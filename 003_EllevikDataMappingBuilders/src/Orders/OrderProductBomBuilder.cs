/*
 * Maps OrderProductBom with an optional 100-character ProductNo and an OrderProductId that
 * references the OrderProduct table. The using alias pins OrderProduct to the Orders domain type,
 * so the foreign key targets that entity.
 */
using FluentMigrator.Builders;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Orders;
using Ellevik.Data.Extensions;
using System.Data;
using OrderProduct = Ellevik.Core.Domain.Orders.OrderProduct;

namespace Ellevik.Data.Mapping.Builders.Orders
{
    public class OrderProductBomBuilder : EllevikEntityBuilder<OrderProductBom>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(OrderProductBom.ProductNo)).AsString(100).Nullable()
                .WithColumn(nameof(OrderProductBom.OrderProductId)).AsInt32().ForeignKey<OrderProduct>(null, null, Rule.Cascade);
        }

        #endregion
    }
}
