/*
 * Maps Currency to a table with required name, code and display-locale strings, an optional
 * custom-formatting string and a decimal Rate column.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Data.Extensions;
using Ellevik.Core.Domain.Common;

namespace Ellevik.Data.Mapping.Builders.Finance
{
    public class CurrencyBuilder : EllevikEntityBuilder<Currency>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(Currency.CurrencyName)).AsString(50).NotNullable()
                .WithColumn(nameof(Currency.CurrencyCode)).AsString(5).NotNullable()
                .WithColumn(nameof(Currency.DisplayLocale)).AsString(10).NotNullable()
                .WithColumn(nameof(Currency.CustomFormatting)).AsString(20).Nullable()
                .WithColumn(nameof(Currency.Rate)).AsDecimal(18, 4);
        }
    }

}
