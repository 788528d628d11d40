/*
 * Maps PaymentMethod, adding only a required PaymentMethodName column of up to 200 characters.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data.Mapping.Builders;

namespace Ellevik.Data.Mapping.Finance
{
    public  class PaymentMethodBuilder: EllevikEntityBuilder<PaymentMethod>
    {    public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn("PaymentMethodName").AsString(200).NotNullable();
        }
    }
}
