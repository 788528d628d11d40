/*
 * Declares the column types of the ReceivableStat table. It has eleven monetary amounts, each
 * stored as a decimal with precision 18 and scale 2.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Reports;

namespace Ellevik.Data.Mapping.Builders.Reports
{
    /// <summary>
    /// ReceivableStat表构建器
    /// </summary>
    public class ReceivableStatBuilder : EllevikEntityBuilder<ReceivableStat>
    {
        /// <summary>
        /// Adds the amount columns to the create expression it is given and returns nothing.
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Scale 2 keeps two decimal places and precision 18 leaves 16 digits before the point,
            // so the largest value any of these columns can hold is 9999999999999999.99.
            table.WithColumn(nameof(ReceivableStat.ContractTotalMoney)).AsDecimal(18, 2)
                 .WithColumn(nameof(ReceivableStat.ReceivedAmount)).AsDecimal(18, 2)
                 .WithColumn(nameof(ReceivableStat.TotalCost)).AsDecimal(18, 2)
                 .WithColumn(nameof(ReceivableStat.UnusedAmount)).AsDecimal(18, 2)
                 .WithColumn(nameof(ReceivableStat.UnclaimedAmount)).AsDecimal(18, 2)
                 .WithColumn(nameof(ReceivableStat.UnAllotmentAmount)).AsDecimal(18, 2)
                 .WithColumn(nameof(ReceivableStat.UncommittedAmount)).AsDecimal(18, 2)
                 .WithColumn(nameof(ReceivableStat.ShippedContractTotalMoney)).AsDecimal(18, 2)
                 .WithColumn(nameof(ReceivableStat.ShippedReceivedAmount)).AsDecimal(18, 2)
                 .WithColumn(nameof(ReceivableStat.DepositAmount)).AsDecimal(18, 2)
                 .WithColumn(nameof(ReceivableStat.ReceivableAmount)).AsDecimal(18, 2);
        }
    }
}
