/*
 * Maps ProgressPayment, adding only a required ProgressPaymentName column of up to 200 characters.
 * This is the table that PaymentBuilder's ProgressPaymentId foreign key refers to.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data.Mapping.Builders;

namespace Ellevik.Data.Mapping.Finance
{
    public  class ProgressPaymentBuilder: EllevikEntityBuilder<ProgressPayment>
    {
        /// <inheritdoc />
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn("ProgressPaymentName").AsString(200).NotNullable();
        }
    }
}
