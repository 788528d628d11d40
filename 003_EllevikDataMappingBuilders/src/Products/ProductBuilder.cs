/*
 * Declares the Product table: a required Gid, an optional name, number and short text, a
 * Description with int.MaxValue as its size, two decimal money columns and a ProductCategory key
 * declared with Rule.Cascade.
 */
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Products;

public class ProductBuilder : EllevikEntityBuilder<Product> {
	public override void MapEntity(FluentMigrator.Builders.Create.Table.CreateTableExpressionBuilder table) {
		table
			.WithColumn(nameof(Product.Gid)).AsGuid().NotNullable()
			.WithColumn(nameof(Product.ProductName)).AsString(100).Nullable()
			.WithColumn(nameof(Product.ProductNo)).AsString(100).Nullable()
			.WithColumn(nameof(Product.ShortContent)).AsString(200).Nullable()
			.WithColumn(nameof(Product.Description)).AsString(int.MaxValue).Nullable()
			.WithColumn(nameof(Product.Price)).AsDecimal(18, 2)
			.WithColumn(nameof(Product.ProductCost)).AsDecimal(18, 2)
			.WithColumn(nameof(Product.ProductCategoryId)).AsInt32().ForeignKey<ProductCategory>(null, null, Rule.Cascade);
	}
}
