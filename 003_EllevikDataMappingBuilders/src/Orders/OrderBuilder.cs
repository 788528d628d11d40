/*
 * Defines the Order table's columns for a FluentMigrator create-table expression by overriding
 * MapEntity of EllevikEntityBuilder<Order>. The chained WithColumn calls add a required Guid, an
 * optional order number, money and rate decimals, three optional UTC dates and integer links to
 * Contract and ProductCategory.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Data.Mapping;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;
using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Data.Mapping.Builders.Orders;


/// <summary>
/// Represents an order builder
/// </summary>
public class OrderBuilder : EllevikEntityBuilder<Order>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Both columns are precision 18, but money uses scale 2 and Per and CostCurrencyRate use
        // scale 4. So a rate of 1.2345 keeps all four places, while a total keeps two places and
        // up to 16 digits before the point.
        table
            .WithColumn(nameof(Order.Gid)).AsGuid().NotNullable()
            .WithColumn(nameof(Order.OrderNo)).AsString(50).Nullable()
            .WithColumn(nameof(Order.OrderTotalMoney)).AsDecimal(18, 2)
            .WithColumn(nameof(Order.OrderTotalCostMoney)).AsDecimal(18, 2)
            .WithColumn(nameof(Order.Per)).AsDecimal(18, 4)
            .WithColumn(nameof(Order.CostCurrencyRate)).AsDecimal(18, 4)
            .WithColumn(nameof(Order.PlannedCompletionDateUtc)).AsDateTime().Nullable()
            .WithColumn(nameof(Order.SupervisorPlannedCompletionDateUtc)).AsDateTime().Nullable()
            .WithColumn(nameof(Order.CompletionDateUtc)).AsDateTime().Nullable()
            .WithColumn(nameof(Order.ContractId)).AsInt32().ForeignKey<Contract>()
            .WithColumn(nameof(Order.ProductCategoryId)).AsInt32().ForeignKey<ProductCategory>()
            ;
    }
}
