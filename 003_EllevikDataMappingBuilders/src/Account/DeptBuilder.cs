/*
 * Defines the Dept table's columns: one required DeptName string of up to 50 characters, added in
 * the MapEntity override.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;

namespace Ellevik.Data.Mapping.Builders.Account;

public class DeptBuilder : EllevikEntityBuilder<Dept>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(Dept.DeptName)).AsString(50).NotNullable();
    }
}
