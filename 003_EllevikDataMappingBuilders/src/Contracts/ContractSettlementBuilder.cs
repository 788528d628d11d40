/*
 * Declares the ContractSettlement table: three required decimal(18, 2) figures, Profit, ProfitRate
 * and SalesCommissions, plus an integer ContractId passed to the ForeignKey extension.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Contracts;

public class ContractSettlementBuilder : EllevikEntityBuilder<ContractSettlement>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // ProfitRate keeps only two decimals, so a rate like 0.1234 cannot be held at that
        // precision. Contract.Rate, by contrast, is decimal(18, 6).
        table.WithColumn(nameof(ContractSettlement.Profit)).AsDecimal(18, 2).NotNullable()
            .WithColumn(nameof(ContractSettlement.ProfitRate)).AsDecimal(18, 2).NotNullable()
            .WithColumn(nameof(ContractSettlement.SalesCommissions)).AsDecimal(18, 2).NotNullable()
            .WithColumn(nameof(ContractSettlement.ContractId)).AsInt32().ForeignKey<Contract>();
    }
}
