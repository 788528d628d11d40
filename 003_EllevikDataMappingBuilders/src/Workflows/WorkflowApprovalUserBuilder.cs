/*
 * Maps WorkflowApprovalUser to an optional AuditRemark of up to 5000 characters. It also adds
 * foreign keys that link each row to a WorkflowApproval and a Userinfo.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Workflows
{
    public class WorkflowApprovalUserBuilder: EllevikEntityBuilder<WorkflowApprovalUser>
    {  public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn("AuditRemark").AsString(5000).Nullable()
                .WithColumn("WorkflowApprovalId").AsInt32().ForeignKey<WorkflowApproval>()
                .WithColumn("UserinfoId").AsInt32().ForeignKey<Userinfo>();
        }
    }
}
