/*
 * Maps Payment to four integer foreign-key columns that link it to PaymentMethod, Userinfo,
 * Contract and ProgressPayment. It declares no other columns and sets no nullability on these.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data.Extensions;
using Ellevik.Data.Mapping.Builders;

namespace Ellevik.Data.Mapping.Finance
{
    public  class PaymentBuilder: EllevikEntityBuilder<Payment>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn("PaymentMethodId").AsInt32().ForeignKey<PaymentMethod>()
                .WithColumn("UserinfoId").AsInt32().ForeignKey<Userinfo>()
                .WithColumn("ContractId").AsInt32().ForeignKey<Contract>()
                .WithColumn("ProgressPaymentId").AsInt32().ForeignKey<ProgressPayment>();
        }
    }
}
