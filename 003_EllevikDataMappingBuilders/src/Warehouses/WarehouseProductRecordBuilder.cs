/*
 * Declares the WarehouseProductRecord table, entries tied to one WarehouseProduct and one
 * Userinfo, with an optional batch number of up to 100 characters.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Warehouses;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Warehouses
{
    /// <summary>
    /// 仓库产品流水映射生成器
    /// </summary>
    public class WarehouseProductRecordBuilder : EllevikEntityBuilder<WarehouseProductRecord>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // BatchNumber is Nullable, so records may exist without a batch; the two integer
            // columns reference WarehouseProduct and Userinfo through the project's ForeignKey
            // extension.
            table.WithColumn(nameof(WarehouseProductRecord.BatchNumber)).AsString(100).Nullable()
                .WithColumn(nameof(WarehouseProductRecord.WarehouseProductId)).AsInt32().ForeignKey<WarehouseProduct>()
                .WithColumn(nameof(WarehouseProductRecord.UserinfoId)).AsInt32().ForeignKey<Userinfo>();
        }
    }
}
