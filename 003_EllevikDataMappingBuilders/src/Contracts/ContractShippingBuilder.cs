/*
 * Declares the ContractShipping table. It has four optional text fields of up to 100 characters
 * for delivery type, destination and ports, a decimal(18, 2) freight amount, and integer columns
 * for Contract, Userinfo and Currency through the ForeignKey extension.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Contracts;

public class ContractShippingBuilder : EllevikEntityBuilder<ContractShipping>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // The four text columns share one 100-character limit, so a longer destination or port
        // name does not fit its column.
        table
            .WithColumn(nameof(ContractShipping.DeliveryType)).AsString(100).Nullable()
            .WithColumn(nameof(ContractShipping.Destination)).AsString(100).Nullable()
            .WithColumn(nameof(ContractShipping.PortOfDeparture)).AsString(100).Nullable()
            .WithColumn(nameof(ContractShipping.PortOfDestination)).AsString(100).Nullable()
            .WithColumn(nameof(ContractShipping.FreightMoney)).AsDecimal(18, 2)
            .WithColumn(nameof(ContractShipping.ContractId)).AsInt32().ForeignKey<Contract>()
            .WithColumn(nameof(ContractShipping.UserinfoId)).AsInt32().ForeignKey<Userinfo>()
            .WithColumn(nameof(ContractShipping.CurrencyId)).AsInt32().ForeignKey<Currency>();
    }
}
