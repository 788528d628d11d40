/*
 * Maps Language to a table with three required 50-character strings for the name, culture and
 * unique code, plus an optional flag image file name of the same length.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Data.Mapping.Builders.Localization
{
    public class LanguageBuilder : EllevikEntityBuilder<Language>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(Language.LanguageName)).AsString(50).NotNullable()
                .WithColumn(nameof(Language.LanguageCulture)).AsString(50).NotNullable()
                .WithColumn(nameof(Language.UniqueCode)).AsString(50).NotNullable()
                .WithColumn(nameof(Language.FlagImageFileName)).AsString(50).Nullable();
        }
    }
}
