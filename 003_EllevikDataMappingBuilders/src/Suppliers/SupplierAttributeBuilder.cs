/*
 * Declares the SupplierAttribute table's own columns for FluentMigrator: a required Name and a
 * required Key, each a string of at most 50 characters.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Suppliers;

namespace Ellevik.Data.Mapping.Builders.Suppliers
{
    /// <summary>
    /// 供应商属性映射生成器
    /// </summary>
    public class SupplierAttributeBuilder : EllevikEntityBuilder<SupplierAttribute>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Each WithColumn starts a new column, and the type and nullability calls after it
            // apply only to that column.
            table.WithColumn(nameof(SupplierAttribute.Name)).AsString(50).NotNullable()
                .WithColumn(nameof(SupplierAttribute.Key)).AsString(50).NotNullable();
        }
    }
}
