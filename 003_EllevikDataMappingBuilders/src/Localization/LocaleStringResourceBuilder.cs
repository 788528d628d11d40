/*
 * Maps LocaleStringResource to a table with a required resource name of up to 200 characters and
 * an optional value of up to 500.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Data.Mapping.Builders.Localization
{
    public class LocaleStringResourceBuilder : EllevikEntityBuilder<LocaleStringResource>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(LocaleStringResource.ResourceName)).AsString(200).NotNullable()
                .WithColumn(nameof(LocaleStringResource.ResourceValue)).AsString(500).Nullable();
        }
    }
}
