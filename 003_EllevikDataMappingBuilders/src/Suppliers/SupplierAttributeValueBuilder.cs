/*
 * Declares the SupplierAttributeValue table: a required value text of up to 500 characters plus an
 * integer column pointing each value at its SupplierAttribute row.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Suppliers
{
    /// <summary>
    /// 供应商属性值映射生成器
    /// </summary>
    public class SupplierAttributeValueBuilder : EllevikEntityBuilder<SupplierAttributeValue>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // The link column's name comes from NameCompatibilityManager.GetColumnName for
            // AttributeId, not from nameof, so the stored name can differ from the property name;
            // ForeignKey<SupplierAttribute> ties it to that entity.
            table.WithColumn(nameof(SupplierAttributeValue.Name)).AsString(500).NotNullable()
                .WithColumn(NameCompatibilityManager.GetColumnName(typeof(SupplierAttributeValue), nameof(SupplierAttributeValue.AttributeId))).AsInt32().ForeignKey<SupplierAttribute>();
        }
    }
}
