/*
 * Maps Country to a table with a required 50-character name and three optional string columns for
 * the two- and three-letter ISO codes and the continent.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Directory;

namespace Ellevik.Data.Mapping.Builders.Directory
{
    public class CountryBuilder : EllevikEntityBuilder<Country>
    {
        public override void MapEntity(CreateTableExpressionBuilder table) => table
            .WithColumn(nameof(Country.CountryName)).AsString(50).NotNullable()
            .WithColumn(nameof(Country.TwoLetterIsoCode)).AsString(4).Nullable()
            .WithColumn(nameof(Country.ThreeLetterIsoCode)).AsString(6).Nullable()
            .WithColumn(nameof(Country.Continent)).AsString(50).Nullable();
    }
}
