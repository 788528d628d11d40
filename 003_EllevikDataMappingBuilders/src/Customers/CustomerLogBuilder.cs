/*
 * Defines the customer log table in MapEntity through FluentMigrator, with each entry referencing
 * both a Customer and a Userinfo row through cascading foreign keys.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data.Extensions;
using System.Data;
namespace Ellevik.Data.Mapping.Builders.Customers;

/// <summary>
/// Represents a customer log entity builder
/// </summary>
public class CustomerLogBuilder : EllevikEntityBuilder<CustomerLog>
{
    #region Methods
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Comment allows up to 5000 characters and LogType up to 20, and both are required.
        // Deleting either the customer or the user is set to delete the log entry.
        table.WithColumn(nameof(CustomerLog.Comment)).AsString(5000).NotNullable()
            .WithColumn(nameof(CustomerLog.LogType)).AsString(20).NotNullable()
            .WithColumn(nameof(CustomerLog.UserinfoId)).AsInt32().ForeignKey<Userinfo>(onDelete: Rule.Cascade)
            .WithColumn(nameof(CustomerLog.CustomerId)).AsInt32().ForeignKey<Customer>(onDelete: Rule.Cascade);
    }

    #endregion
}
