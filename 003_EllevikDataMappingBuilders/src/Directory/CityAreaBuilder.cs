/*
 * Maps CityArea to a table with a required name of up to 50 characters and an integer CityId
 * column declared with ForeignKey<City>().
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Directory;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Directory
{
    public class CityAreaBuilder : EllevikEntityBuilder<CityArea>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(CityArea.CityAreaName)).AsString(50).NotNullable()
             .WithColumn(nameof(City.CityId)).AsInt32()
             .ForeignKey<City>();
        }
    }

}
