/*
 * Declares the ContractDiscount table with the same layout as ContractCharge, except that
 * DiscountMoney and DiscountId stand where ChargeMoney and ChargeTypeId are. Its other four
 * columns match in type and length.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Discounts;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Contracts;

public class ContractDiscountBuilder : EllevikEntityBuilder<ContractDiscount>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // DiscountMoney keeps two decimals within 18 digits, so the largest value it holds is
        // 9999999999999999.99.
        table
            .WithColumn(nameof(ContractDiscount.DiscountMoney)).AsDecimal(18, 2)
            .WithColumn(nameof(ContractDiscount.Description)).AsString(5000).Nullable()
            .WithColumn(nameof(ContractDiscount.UserinfoId)).AsInt32().ForeignKey<Userinfo>()
            .WithColumn(nameof(ContractDiscount.ContractId)).AsInt32().ForeignKey<Contract>()
            .WithColumn(nameof(ContractDiscount.DiscountId)).AsInt32().ForeignKey<Discount>()
            .WithColumn(nameof(ContractDiscount.CurrencyId)).AsInt32().ForeignKey<Currency>();
    }
}
