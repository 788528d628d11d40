/*
 * Maps OrderProduct, an order line holding product name, number and brand text, prices, quantities
 * and pallet details, plus foreign keys to Contract, Order and Product. The OrderProduct alias
 * binds the name to the Orders domain type, because both the Orders and Products namespaces are
 * imported.
 */
using FluentMigrator.Builders;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;
using System.Data;
using OrderProduct = Ellevik.Core.Domain.Orders.OrderProduct;

namespace Ellevik.Data.Mapping.Builders.Orders
{
    public class OrderProductBuilder : EllevikEntityBuilder<OrderProduct>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // AsDecimal(18, 2) allows 18 digits with 2 after the point, leaving 16 whole digits; a
            // value such as 12.345 cannot be kept exactly there, while DiscountPrice at (18, 6)
            // holds it in full. Contract is named through Core.Domain.Contracts because that
            // namespace is not imported.
            table.WithColumn(nameof(OrderProduct.ProductName)).AsString(100).Nullable()
                .WithColumn(nameof(OrderProduct.ProductNo)).AsString(100).Nullable()
                .WithColumn(nameof(OrderProduct.BrandName)).AsString(50).Nullable()
                .WithColumn(nameof(OrderProduct.ContractPrice)).AsDecimal(18, 2)
                .WithColumn(nameof(OrderProduct.DiscountPrice)).AsDecimal(18, 6)
                .WithColumn(nameof(OrderProduct.ProductCost)).AsDecimal(18, 2)
                .WithColumn(nameof(OrderProduct.SalesQuantity)).AsDecimal(18, 2)
                .WithColumn(nameof(OrderProduct.ShippedQuantity)).AsDecimal(18, 2)
                .WithColumn(nameof(OrderProduct.PalletType)).AsString(20).Nullable()
                .WithColumn(nameof(OrderProduct.PalletSize)).AsString(20).Nullable()
                .WithColumn(nameof(OrderProduct.PalletNo)).AsString(50).Nullable()
                .WithColumn(nameof(OrderProduct.PalletDescription)).AsString(500).Nullable()
                .WithColumn(nameof(OrderProduct.ContractId)).AsInt32().ForeignKey<Core.Domain.Contracts.Contract>(null, null, Rule.Cascade)
                .WithColumn(nameof(OrderProduct.OrderId)).AsInt32().ForeignKey<Order>(null, null, Rule.Cascade)
                .WithColumn(nameof(OrderProduct.ProductId)).AsInt32().ForeignKey<Product>(null, null, Rule.Cascade);
        }

        #endregion
    }
}
