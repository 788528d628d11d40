/*
 * Maps Role to two required columns: a Guid Gid and a RoleName of up to 50 characters, both set in
 * the MapEntity override.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Account;

public class RoleBuilder : EllevikEntityBuilder<Role>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(Role.Gid)).AsGuid().NotNullable()
            .WithColumn(nameof(Role.RoleName)).AsString(50).NotNullable();
    }
}
