/*
 * Declares the ProductCategoryBom table: a required name of at most 50 characters and a
 * ProductCategory key declared with Rule.Cascade, giving each category its own entries that
 * ProductBom rows reference.
 */
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Products;

public class ProductCategoryBomBuilder : EllevikEntityBuilder<ProductCategoryBom> {
	public override void MapEntity(FluentMigrator.Builders.Create.Table.CreateTableExpressionBuilder table) {
		table
			.WithColumn(nameof(ProductCategoryBom.Name)).AsString(50).NotNullable()
			.WithColumn(nameof(ProductCategoryBom.ProductCategoryId)).AsInt32().ForeignKey<ProductCategory>(null, null, Rule.Cascade);
	}
}
