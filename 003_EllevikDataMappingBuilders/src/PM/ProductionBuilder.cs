/*
 * Maps the Production entity's columns onto the create-table expression that FluentMigrator passes
 * to MapEntity. Each production row carries a required Guid, two optional UTC times, and integer
 * keys to Contract, Order, ProductionType and ProductCategory.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Data.Mapping;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;

using Ellevik.Core.Domain.Contracts;
using Ellevik.Data.Extensions;
using Ellevik.Core.Domain.PM;

namespace Ellevik.Data.Mapping.Builders.PM;


/// <summary>
/// Represents a production builder
/// </summary>
public class ProductionBuilder : EllevikEntityBuilder<Production>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // ForeignKey<T>() comes from Ellevik.Data.Extensions and ties each integer column to T's
        // table, so that table must exist before this one.
        table
            .WithColumn(nameof(Production.Gid)).AsGuid().NotNullable()
            .WithColumn(nameof(Production.PlannedCompletionUtcTime)).AsDateTime().Nullable()
            .WithColumn(nameof(Production.CompletionUtcTime)).AsDateTime().Nullable()
            .WithColumn(nameof(Production.ContractId)).AsInt32().ForeignKey<Contract>()
            .WithColumn(nameof(Production.OrderId)).AsInt32().ForeignKey<Order>()
            .WithColumn(nameof(Production.ProductionTypeId)).AsInt32().ForeignKey<ProductionType>()
            .WithColumn(nameof(Production.ProductCategoryId)).AsInt32().ForeignKey<ProductCategory>()
            ;
    }
}
