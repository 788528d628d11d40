using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Customers;

///<summary>
///Represents a CustomerBrand entity builder
///</summary>
public class CustomerBrandBuilder : EllevikEntityBuilder<CustomerBrand>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // This is a link table between customers and brands. Deleting either the customer or the
        // brand removes the link row, so no orphaned pairs remain.
        table.WithColumn(nameof(CustomerBrand.CustomerId)).AsInt32().ForeignKey<Customer>(onDelete: Rule.Cascade).WithColumn(nameof(CustomerBrand.BrandId)).AsInt32().ForeignKey<Brand>(onDelete: Rule.Cascade);
    }
    #endregion
}
