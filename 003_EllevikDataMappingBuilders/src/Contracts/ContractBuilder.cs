/*
 * Declares the Contract table: a required Guid and contract number, optional batch and name
 * strings, three decimal amounts, and integer columns passed to the ForeignKey extension for
 * Userinfo, Customer and Currency.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Contracts;

public class ContractBuilder : EllevikEntityBuilder<Contract>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // TotalMoney and ReceivedAmount are decimal(18, 2), which allows 16 integer digits and 2
        // decimals. Rate is decimal(18, 6), so 1.234567 fits but a seventh decimal place does not.
        table
            .WithColumn(nameof(Contract.Gid)).AsGuid().NotNullable()
            .WithColumn(nameof(Contract.ContractNo)).AsString(50).NotNullable()
            .WithColumn(nameof(Contract.ContractBatch)).AsString(20).Nullable()
            .WithColumn(nameof(Contract.ContractName)).AsString(100).Nullable()
            .WithColumn(nameof(Contract.TotalMoney)).AsDecimal(18, 2)
            .WithColumn(nameof(Contract.Rate)).AsDecimal(18, 6)
            .WithColumn(nameof(Contract.ReceivedAmount)).AsDecimal(18, 2)
            .WithColumn(nameof(Contract.UserinfoId)).AsInt32().ForeignKey<Userinfo>()
            .WithColumn(nameof(Contract.CustomerId)).AsInt32().ForeignKey<Customer>()
            .WithColumn(nameof(Contract.CurrencyId)).AsInt32().ForeignKey<Currency>();
    }
}
