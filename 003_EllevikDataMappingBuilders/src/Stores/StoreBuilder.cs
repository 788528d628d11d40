/*
 * Maps Store to eight string columns. Name, URL and hosts are required, and the company contact
 * fields are optional.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Stores;

namespace Ellevik.Data.Mapping.Builders.Stores;

/// <summary>
/// Store表结构
/// </summary>
public class StoreBuilder:EllevikEntityBuilder<Store>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Lengths differ per field. Url and CompanyAddress allow 800 characters, Email allows 200,
        // CompanyPhoneNumber allows 20, and the rest allow 50.
        table.WithColumn(nameof(Store.StoreName)).AsString(50).NotNullable()
             .WithColumn(nameof(Store.Url)).AsString(800).NotNullable()
             .WithColumn(nameof(Store.Hosts)).AsString(50).NotNullable()
             .WithColumn(nameof(Store.CompanyName)).AsString(50).Nullable()
             .WithColumn(nameof(Store.CompanyAddress)).AsString(800).Nullable()
             .WithColumn(nameof(Store.CompanyPhoneNumber)).AsString(20).Nullable()
             .WithColumn(nameof(Store.Email)).AsString(200).Nullable()
             .WithColumn(nameof(Store.ICP)).AsString(50).Nullable();
    }
}
