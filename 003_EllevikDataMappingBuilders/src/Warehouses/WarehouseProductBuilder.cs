/*
 * Declares the WarehouseProduct table, which pairs a Warehouse with a Product, giving each pairing
 * its own required Guid and two integer columns referencing those entities.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Warehouses;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Warehouses
{
    /// <summary>
    /// 仓库产品清单映射生成器
    /// </summary>
    public class WarehouseProductBuilder : EllevikEntityBuilder<WarehouseProduct>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // WarehouseId and ProductId each get ForeignKey from Ellevik.Data.Extensions right
            // after AsInt32, so the key applies to the column just declared before the next
            // WithColumn begins.
            table.WithColumn(nameof(WarehouseProduct.Gid)).AsGuid().NotNullable()
                .WithColumn(nameof(WarehouseProduct.WarehouseId)).AsInt32().ForeignKey<Warehouse>()
                .WithColumn(nameof(WarehouseProduct.ProductId)).AsInt32().ForeignKey<Product>();
        }
    }
}
