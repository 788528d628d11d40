/*
 * Declares the WorkflowAttribute table: a required name of up to 500 characters and an integer
 * column linking each attribute to its Workflow.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Workflows
{
    /// <summary>
    /// 工作流属性映射生成器
    /// </summary>
    public class WorkflowAttributeBuilder : EllevikEntityBuilder<WorkflowAttribute>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // WorkflowId is tied to Workflow by ForeignKey<Workflow>, so each attribute belongs to
            // a single workflow.
            table.WithColumn(nameof(WorkflowAttribute.Name)).AsString(500).NotNullable()
                .WithColumn(nameof(WorkflowAttribute.WorkflowId)).AsInt32().ForeignKey<Workflow>();
        }
    }
}
