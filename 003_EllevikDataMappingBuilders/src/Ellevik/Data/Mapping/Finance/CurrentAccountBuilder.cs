/*
 * Maps CurrentAccount to a required Guid and an optional account number of up to 50 characters. It
 * adds required Money and Balance decimals with 18 digits and 2 decimals, and integer foreign keys
 * to Userinfo, CurrentAccountType, Bank and Currency.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data.Extensions;
using Ellevik.Data.Mapping.Builders;

namespace Ellevik.Data.Mapping.Finance
{
    public  class CurrentAccountBuilder: EllevikEntityBuilder<CurrentAccount>
    {     public override void MapEntity(CreateTableExpressionBuilder table)
            {
                table.WithColumn("Gid").AsGuid().NotNullable()
                    .WithColumn("CurrentAccountNumber").AsString(50).Nullable()
                    .WithColumn("Money").AsDecimal(18, 2).NotNullable()
                    .WithColumn("Balance").AsDecimal(18, 2).NotNullable()
                    .WithColumn("UserinfoId").AsInt32().ForeignKey<Userinfo>()
                    .WithColumn("CurrentAccountTypeId").AsInt32().ForeignKey<CurrentAccountType>()
                    .WithColumn("BankId").AsInt32().ForeignKey<Bank>()
                    .WithColumn("CurrencyId").AsInt32().ForeignKey<Currency>();    
            }


    }
}
