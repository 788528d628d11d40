/*
 * Maps Bank to a required BankName and an optional BankAccount, both up to 200 characters. It also
 * adds a Money decimal with 18 digits and 2 decimals, and a CurrencyId foreign key to Currency.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data.Extensions;
using Ellevik.Data.Mapping.Builders;

namespace Ellevik.Data.Mapping.Finance
{
    public  class BankBuilder: EllevikEntityBuilder<Bank>
    {    /// <inheritdoc />
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn("BankName").AsString(200).NotNullable()
                .WithColumn("BankAccount").AsString(200).Nullable()
                .WithColumn("Money").AsDecimal(18, 2)
                .WithColumn("CurrencyId").AsInt32().ForeignKey<Currency>();
        }

    }
}
