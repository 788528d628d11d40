/*
 * Maps City to a table with a required 50-character name, an optional 10-character abbreviation
 * and a StateProvinceId integer column declared with ForeignKey<StateProvince>().
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Directory;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Directory
{
    public class CityBuilder : EllevikEntityBuilder<City>
    {
        public override void MapEntity(CreateTableExpressionBuilder table) => table
            .WithColumn(nameof(City.CityName)).AsString(50).NotNullable()
            .WithColumn(nameof(City.Abbreviation)).AsString(10).Nullable()
            .WithColumn(nameof(StateProvince.StateProvinceId)).AsInt32()
            .ForeignKey<StateProvince>();
    }

}
