/*
 * Declares the ContractCharge table: a charge amount, an optional description of up to 5000
 * characters, and integer columns passed to the ForeignKey extension for Userinfo, Contract,
 * ChargeType and Currency.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Contracts;

public class ContractChargeBuilder : EllevikEntityBuilder<ContractCharge>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // ChargeMoney is decimal(18, 2), so a value like 12345.678 has one decimal place more than
        // the scale keeps.
        table
            .WithColumn(nameof(ContractCharge.ChargeMoney)).AsDecimal(18, 2)
            .WithColumn(nameof(ContractCharge.Description)).AsString(5000).Nullable()
            .WithColumn(nameof(ContractCharge.UserinfoId)).AsInt32().ForeignKey<Userinfo>()
            .WithColumn(nameof(ContractCharge.ContractId)).AsInt32().ForeignKey<Contract>()
            .WithColumn(nameof(ContractCharge.ChargeTypeId)).AsInt32().ForeignKey<ChargeType>()
            .WithColumn(nameof(ContractCharge.CurrencyId)).AsInt32().ForeignKey<Currency>();
    }
}
