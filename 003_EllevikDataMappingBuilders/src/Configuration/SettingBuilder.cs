/*
 * Declares the Setting table with a required Name of up to 200 characters and a required Value
 * capped at 6000 characters. Both columns are not nullable, so each row needs both.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Configuration;

namespace Ellevik.Data.Mapping.Builders.Configuration;

public class SettingBuilder : EllevikEntityBuilder<Setting>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(Setting.Name)).AsString(200).NotNullable()
            .WithColumn(nameof(Setting.Value)).AsString(6000).NotNullable();
    }
}
