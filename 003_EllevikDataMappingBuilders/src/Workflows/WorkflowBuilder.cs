/*
 * Declares the Workflow table's single own column, a required title of up to 100 characters.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Workflows;

namespace Ellevik.Data.Mapping.Builders.Workflows
{
    /// <summary>
    /// 工作流映射生成器
    /// </summary>
    public class WorkflowBuilder : EllevikEntityBuilder<Workflow>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Title is NotNullable, so a workflow cannot be stored without one.
            table.WithColumn(nameof(Workflow.Title)).AsString(100).NotNullable();
        }
    }
}
