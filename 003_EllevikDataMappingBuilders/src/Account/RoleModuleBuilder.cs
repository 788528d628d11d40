/*
 * Maps the RoleModule link table. Its RoleId and ModuleId integer columns point at Role and Module
 * through the ForeignKey extension, which gets Rule.Cascade and two null arguments.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Account;

public class RoleModuleBuilder : EllevikEntityBuilder<RoleModule>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(RoleModule.RoleId)).AsInt32().ForeignKey<Role>(null, null, Rule.Cascade)
            .WithColumn(nameof(RoleModule.ModuleId)).AsInt32().ForeignKey<Module>(null, null, Rule.Cascade);
    }
}
