/*
 * Declares the SupplierContacts table, one row per contact person, with a required Guid and
 * contact name, optional contact details, and an integer column linking the contact to its
 * Supplier row.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Suppliers
{
    /// <summary>
    /// 供应商联系人映射生成器
    /// </summary>
    public class SupplierContactsBuilder : EllevikEntityBuilder<SupplierContacts>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // The name is required but capped at 20 characters; Gender, Job, Tel, Mobile, Email,
            // QQ and Weixin all accept null, with lengths from 10 to 50, and SupplierId is the
            // only column referencing another entity, via ForeignKey<Supplier>.
            table.WithColumn(nameof(SupplierContacts.Gid)).AsGuid().NotNullable()
                .WithColumn(nameof(SupplierContacts.SupplierContactsName)).AsString(20).NotNullable()
                .WithColumn(nameof(SupplierContacts.Gender)).AsString(10).Nullable()
                .WithColumn(nameof(SupplierContacts.Job)).AsString(20).Nullable()
                .WithColumn(nameof(SupplierContacts.Tel)).AsString(20).Nullable()
                .WithColumn(nameof(SupplierContacts.Mobile)).AsString(20).Nullable()
                .WithColumn(nameof(SupplierContacts.Email)).AsString(50).Nullable()
                .WithColumn(nameof(SupplierContacts.QQ)).AsString(50).Nullable()
                .WithColumn(nameof(SupplierContacts.Weixin)).AsString(50).Nullable()
                .WithColumn(nameof(SupplierContacts.SupplierId)).AsInt32().ForeignKey<Supplier>();
        }
    }
}
