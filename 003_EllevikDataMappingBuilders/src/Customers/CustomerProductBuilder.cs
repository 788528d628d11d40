using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Customers;

///<summary>
///Represents a Customer_Product entity builder
///</summary>
public class CustomerProductBuilder : EllevikEntityBuilder<CustomerProduct>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // This is a link table between customers and products. Deleting either the customer or the
        // product removes the link row.
        table.WithColumn(nameof(CustomerProduct.CustomerId)).AsInt32().ForeignKey<Customer>(onDelete: Rule.Cascade).WithColumn(nameof(CustomerProduct.ProductId)).AsInt32().ForeignKey<Product>(onDelete: Rule.Cascade);
    }
    #endregion
}
