/*
 * Declares the Warehouse table's columns: a required warehouse number and a required warehouse
 * name, each up to 100 characters, and an optional address.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Warehouses;

namespace Ellevik.Data.Mapping.Builders.Warehouses
{
    /// <summary>
    /// 仓库映射生成器
    /// </summary>
    public class WarehouseBuilder : EllevikEntityBuilder<Warehouse>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Address is the only nullable column here and allows up to 500 characters.
            table.WithColumn(nameof(Warehouse.WarehouseNo)).AsString(100).NotNullable()
                .WithColumn(nameof(Warehouse.WarehouseName)).AsString(100).NotNullable()
                .WithColumn(nameof(Warehouse.Address)).AsString(500).Nullable();
        }
    }
}
