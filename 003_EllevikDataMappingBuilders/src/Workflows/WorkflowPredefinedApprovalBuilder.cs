/*
 * Declares the WorkflowPredefinedApproval table, which pairs a Workflow with a Userinfo through
 * two integer columns, one row per such pairing.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Workflows
{
    /// <summary>
    /// 工作流预定义处理人映射生成器
    /// </summary>
    public class WorkflowPredefinedApprovalBuilder : EllevikEntityBuilder<WorkflowPredefinedApproval>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // ForeignKey is written on the line after AsInt32 but still applies to the column just
            // declared, WorkflowId here and UserinfoId below, because each WithColumn starts a new
            // column.
            table.WithColumn(nameof(WorkflowPredefinedApproval.WorkflowId)).AsInt32()
                .ForeignKey<Workflow>()
                .WithColumn(nameof(WorkflowPredefinedApproval.UserinfoId)).AsInt32()
                .ForeignKey<Userinfo>();
        }
    }
}
