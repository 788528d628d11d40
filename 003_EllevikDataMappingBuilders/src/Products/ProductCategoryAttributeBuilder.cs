/*
 * Declares the ProductCategoryAttribute table: a required Gid, Name and Key, an optional SKU,
 * prompt and switch value, and a ProductCategory key declared with Rule.Cascade, so attributes are
 * defined per category.
 */
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Products;

public class ProductCategoryAttributeBuilder : EllevikEntityBuilder<ProductCategoryAttribute> {
	public override void MapEntity(FluentMigrator.Builders.Create.Table.CreateTableExpressionBuilder table) {
		table
			.WithColumn(nameof(ProductCategoryAttribute.Gid)).AsGuid().NotNullable()
			.WithColumn(nameof(ProductCategoryAttribute.Name)).AsString(50).NotNullable()
			.WithColumn(nameof(ProductCategoryAttribute.Key)).AsString(50).NotNullable()
			.WithColumn(nameof(ProductCategoryAttribute.ProductAttributeSku)).AsString(50).Nullable()
			.WithColumn(nameof(ProductCategoryAttribute.TextPrompt)).AsString(200).Nullable()
			.WithColumn(nameof(ProductCategoryAttribute.SwitchProductAttributeValue)).AsString(200).Nullable()
			.WithColumn(nameof(ProductCategoryAttribute.ProductCategoryId)).AsInt32().ForeignKey<ProductCategory>(null, null, Rule.Cascade);
	}
}
