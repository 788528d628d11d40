/*
 * Defines the Module table's columns. ModuleName is the only required one. System name, target
 * URL, icon name and description are optional strings: names take 50 characters, the URL 200 and
 * the description 800.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;

namespace Ellevik.Data.Mapping.Builders.Account;

public class ModuleBuilder : EllevikEntityBuilder<Module>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(Module.ModuleName)).AsString(50).NotNullable()
            .WithColumn(nameof(Module.ModuleSystemName)).AsString(50).Nullable()
            .WithColumn(nameof(Module.TargetUrl)).AsString(200).Nullable()
            .WithColumn(nameof(Module.IconName)).AsString(50).Nullable()
            .WithColumn(nameof(Module.Description)).AsString(800).Nullable();
    }
}
