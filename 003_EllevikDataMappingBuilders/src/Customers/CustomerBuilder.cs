/*
 * Defines the database table for Customer entities by adding columns to a FluentMigrator
 * create-table expression in MapEntity. The table links each customer to a Userinfo row through a
 * foreign key that requests cascading deletes.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Customers;

/// <summary>
/// Represents a customer entity builder
/// </summary>
public class CustomerBuilder : EllevikEntityBuilder<Customer>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Balance and FixedDepositMoney are decimal(18,2), holding up to 16 integer digits and two
        // decimals. Unlike the string columns, they set no explicit nullability.
        table.WithColumn(nameof(Customer.Gid)).AsGuid().NotNullable()
            .WithColumn(nameof(Customer.CustomerName)).AsString(100).NotNullable() 
            .WithColumn(nameof(Customer.CustomerNo)).AsString(100).Nullable() 
            .WithColumn(nameof(Customer.Address)).AsString(100).Nullable()
            .WithColumn(nameof(Customer.Balance)).AsDecimal(18,2)
            .WithColumn(nameof(Customer.FixedDepositMoney)).AsDecimal(18, 2)
            .WithColumn(nameof(Customer.UserinfoId)).AsInt32().ForeignKey<Userinfo>(onDelete: Rule.Cascade);
    }
    #endregion
}
