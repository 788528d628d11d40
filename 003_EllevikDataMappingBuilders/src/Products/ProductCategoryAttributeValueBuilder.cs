/*
 * Declares the ProductCategoryAttributeValue table: required value names of up to 500 characters,
 * each linked to one ProductCategoryAttribute through the ProductAttributeId column, a key
 * declared with Rule.Cascade.
 */
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Products;

public class ProductCategoryAttributeValueBuilder : EllevikEntityBuilder<ProductCategoryAttributeValue> {
	public override void MapEntity(FluentMigrator.Builders.Create.Table.CreateTableExpressionBuilder table) {
		table
			.WithColumn(nameof(ProductCategoryAttributeValue.Name)).AsString(500).NotNullable()
			.WithColumn(nameof(ProductCategoryAttributeValue.ProductAttributeId)).AsInt32().ForeignKey<ProductCategoryAttribute>(null, null, Rule.Cascade);
	}
}
