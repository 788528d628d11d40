/*
 * Maps WorkflowApproval to a required Guid, optional Title and TargetUrl strings of up to 500
 * characters each, and foreign keys to Workflow and Userinfo. WorkflowApprovalUserBuilder links
 * back to this table.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Workflows
{
    public class WorkflowApprovalBuilder : EllevikEntityBuilder<WorkflowApproval>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn("Gid").AsGuid().NotNullable()
                .WithColumn("Title").AsString(500).Nullable()
                .WithColumn("TargetUrl").AsString(500).Nullable()
                .WithColumn("WorkflowId").AsInt32().ForeignKey<Workflow>()
                .WithColumn("UserinfoId").AsInt32().ForeignKey<Userinfo>();
        }
    }
}
