/*
 * Declares the Supplier table's columns: a required Guid, a required supplier name, an optional
 * supplier number and address, and an integer column linking each supplier to a Userinfo row.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Suppliers
{
    /// <summary>
    /// 供应商管理映射生成器
    /// </summary>
    public class SupplierBuilder : EllevikEntityBuilder<Supplier>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Only Gid and SupplierName are NotNullable; SupplierNo (50 characters) and Address
            // (500) accept null, so code reading them must handle missing values, and a
            // 101-character SupplierName exceeds its declared length.
            table.WithColumn(nameof(Supplier.Gid)).AsGuid().NotNullable()
                .WithColumn(nameof(Supplier.SupplierName)).AsString(100).NotNullable()
                .WithColumn(nameof(Supplier.SupplierNo)).AsString(50).Nullable()
                .WithColumn(nameof(Supplier.Address)).AsString(500).Nullable()
                .WithColumn(nameof(Supplier.UserinfoId)).AsInt32().ForeignKey<Userinfo>();
        }
    }
}
