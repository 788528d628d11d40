/*
 * Builds the Address table's columns on a FluentMigrator create-table builder: a required name, an
 * optional detailed address, and three integer columns declared with ForeignKey for Country,
 * StateProvince and City.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Directory;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Customers
{
    public class AddressBuilder : EllevikEntityBuilder<Address>
    {
        public override void MapEntity(CreateTableExpressionBuilder table) => table
           .WithColumn(nameof(Address.RealName)).AsString(50).NotNullable()
           .WithColumn(nameof(Address.DetailedAddress)).AsString(100).Nullable()
           .WithColumn(nameof(Country.CountryId)).AsInt32().ForeignKey<Country>()
           .WithColumn(nameof(StateProvince.StateProvinceId)).AsInt32().ForeignKey<StateProvince>()
           .WithColumn(nameof(City.CityId)).AsInt32().ForeignKey<City>();
    }
}
