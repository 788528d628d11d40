/*
 * Declares the ProductBom table: a required Key, a decimal Number, and Rule.Cascade keys to
 * Product and ProductCategoryBom.
 */
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Products;

public class ProductBomBuilder : EllevikEntityBuilder<ProductBom> {
	public override void MapEntity(FluentMigrator.Builders.Create.Table.CreateTableExpressionBuilder table) {
		table
			.WithColumn(nameof(ProductBom.Key)).AsString(50).NotNullable()
			.WithColumn(nameof(ProductBom.Number)).AsDecimal(18, 4)
			.WithColumn(nameof(ProductBom.ProductId)).AsInt32().ForeignKey<Product>(null, null, Rule.Cascade)
			.WithColumn(nameof(ProductBom.ProductCategoryBomId)).AsInt32().ForeignKey<ProductCategoryBom>(null, null, Rule.Cascade);
	}
}
