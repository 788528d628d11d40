/*
 * Declares the WorkflowAttributeValue table: a required value text of up to 200 characters and an
 * integer column pointing each value at its WorkflowAttribute.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Workflows
{
    /// <summary>
    /// 工作流属性值映射生成器
    /// </summary>
    public class WorkflowAttributeValueBuilder : EllevikEntityBuilder<WorkflowAttributeValue>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // As in SupplierAttributeValueBuilder, the link column's name is taken from
            // NameCompatibilityManager.GetColumnName rather than the bare AttributeId property
            // name, and may differ from it.
            table.WithColumn(nameof(WorkflowAttributeValue.Name)).AsString(200).NotNullable()
                .WithColumn(NameCompatibilityManager.GetColumnName(typeof(WorkflowAttributeValue), nameof(WorkflowAttributeValue.AttributeId))).AsInt32().ForeignKey<WorkflowAttribute>();
        }
    }
}
