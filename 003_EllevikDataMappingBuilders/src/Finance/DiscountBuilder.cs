/*
 * Maps Discount to a table with a required name of up to 200 characters and a CurrencyId integer
 * column declared with ForeignKey<Currency>().
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Discounts;
using Ellevik.Core.Domain.Common;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Finance
{

    public class DiscountBuilder : EllevikEntityBuilder<Discount>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(Discount.DiscountName)).AsString(200).NotNullable()
             .WithColumn(nameof(Currency.CurrencyId)).AsInt32()
             .ForeignKey<Currency>();
        }
    }
}
