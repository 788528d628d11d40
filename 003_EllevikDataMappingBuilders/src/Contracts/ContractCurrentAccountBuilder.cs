/*
 * Declares the ContractCurrentAccount table, holding a decimal(18, 2) Money amount and integer
 * columns for Contract and CurrentAccount, each passed to the ForeignKey extension.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Contracts;

public class ContractCurrentAccountBuilder : EllevikEntityBuilder<ContractCurrentAccount>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table
            .WithColumn(nameof(ContractCurrentAccount.Money)).AsDecimal(18, 2)
            .WithColumn(nameof(ContractCurrentAccount.ContractId)).AsInt32().ForeignKey<Contract>()
            .WithColumn(nameof(ContractCurrentAccount.CurrentAccountId)).AsInt32().ForeignKey<CurrentAccount>();
    }
}
