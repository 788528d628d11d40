/*
 * Maps StateProvince to a table with a required 50-character name, an optional 10-character
 * abbreviation and a CountryId integer column declared with ForeignKey<Country>().
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Directory;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Directory
{
    public class StateProvinceBuilder : EllevikEntityBuilder<StateProvince>
    {
        public override void MapEntity(CreateTableExpressionBuilder table) => table
            .WithColumn(nameof(StateProvince.StateProvinceName)).AsString(50).NotNullable()
            .WithColumn(nameof(StateProvince.Abbreviation)).AsString(10).Nullable()
            .WithColumn(nameof(Country.CountryId)).AsInt32()
            .ForeignKey<Country>();
    }

}
