/*
 * Declares the Purchase table: a required Gid and PurchaseNo, an optional description of up to
 * 5000 characters, and Rule.Cascade keys to Userinfo and ProductCategory.
 */
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Purchases;

public class PurchaseBuilder : EllevikEntityBuilder<Purchase> {
	public override void MapEntity(FluentMigrator.Builders.Create.Table.CreateTableExpressionBuilder table) {
		table
			.WithColumn(nameof(Purchase.Gid)).AsGuid().NotNullable()
			.WithColumn(nameof(Purchase.PurchaseNo)).AsString(100).NotNullable()
			.WithColumn(nameof(Purchase.Description)).AsString(5000).Nullable()
			.WithColumn(nameof(Purchase.UserinfoId)).AsInt32().ForeignKey<Userinfo>(null, null, Rule.Cascade)
			.WithColumn(nameof(Purchase.ProductCategoryId)).AsInt32().ForeignKey<ProductCategory>(null, null, Rule.Cascade);
	}
}
