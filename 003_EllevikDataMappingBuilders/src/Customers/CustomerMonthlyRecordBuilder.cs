/*
 * Defines the table of per-customer monthly figures in MapEntity through a FluentMigrator column
 * chain. Each row carries a store id, a year and month, a set of money and quantity amounts, and a
 * cascading foreign key to Customer.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Customers;

/// <summary>
/// Represents a customer monthly record entity builder
/// </summary>
public class CustomerMonthlyRecordBuilder : EllevikEntityBuilder<CustomerMonthlyRecord>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // StoreId, Year and Month are plain required integers with no foreign key or range check,
        // so a Month of 13 would be accepted. This chain declares no uniqueness over customer,
        // year and month. All amounts are required decimal(18,2), and the schema enforces no
        // arithmetic link between the beginning and ending receivable columns.
        table.WithColumn(nameof(CustomerMonthlyRecord.StoreId)).AsInt32().NotNullable()
            .WithColumn(nameof(CustomerMonthlyRecord.Year)).AsInt32().NotNullable()
            .WithColumn(nameof(CustomerMonthlyRecord.Month)).AsInt32().NotNullable()
            .WithColumn(nameof(CustomerMonthlyRecord.BeginingReceivable)).AsDecimal(18,2).NotNullable()
            .WithColumn(nameof(CustomerMonthlyRecord.ShippedQuantity)).AsDecimal(18,2).NotNullable()
            .WithColumn(nameof(CustomerMonthlyRecord.ShippedContractTotalMoney)).AsDecimal(18,2).NotNullable()
            .WithColumn(nameof(CustomerMonthlyRecord.ShippedTotalCost)).AsDecimal(18,2).NotNullable()
            .WithColumn(nameof(CustomerMonthlyRecord.ReceivedAmount)).AsDecimal(18,2).NotNullable()
            .WithColumn(nameof(CustomerMonthlyRecord.ReceivableFreight)).AsDecimal(18,2).NotNullable()
            .WithColumn(nameof(CustomerMonthlyRecord.CompleteDifference)).AsDecimal(18,2).NotNullable()
            .WithColumn(nameof(CustomerMonthlyRecord.EndingReceivable)).AsDecimal(18,2).NotNullable()
            .WithColumn(nameof(CustomerMonthlyRecord.CustomerId)).AsInt32().ForeignKey<Customer>(onDelete: Rule.Cascade);
    }

    #endregion
}
