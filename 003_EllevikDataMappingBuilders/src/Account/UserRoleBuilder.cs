/*
 * Maps the UserRole link table between Userinfo and Role. UserinfoId and RoleId are integer
 * columns, each set up by the ForeignKey extension with Rule.Cascade.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Account;

public class UserRoleBuilder : EllevikEntityBuilder<UserRole>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(UserRole.UserinfoId)).AsInt32().ForeignKey<Userinfo>(null, null, Rule.Cascade)
            .WithColumn(nameof(UserRole.RoleId)).AsInt32().ForeignKey<Role>(null, null, Rule.Cascade);
    }
}
