/*
 * Declares the PurchaseProduct link table: each row pairs one Purchase with one Product through
 * two Rule.Cascade keys, and with no uniqueness declared, a purchase can list many products and a
 * product can appear in many purchases.
 */
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Purchases;

public class PurchaseProductBuilder : EllevikEntityBuilder<PurchaseProduct> {
	public override void MapEntity(FluentMigrator.Builders.Create.Table.CreateTableExpressionBuilder table) {
		table
			.WithColumn(nameof(PurchaseProduct.PurchaseId)).AsInt32().ForeignKey<Purchase>(null, null, Rule.Cascade)
			.WithColumn(nameof(PurchaseProduct.ProductId)).AsInt32().ForeignKey<Product>(null, null, Rule.Cascade);
	}
}
