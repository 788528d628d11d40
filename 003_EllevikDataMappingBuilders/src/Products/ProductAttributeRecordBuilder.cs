/*
 * Declares the ProductAttributeRecord table: a required Key, an optional Value with int.MaxValue
 * as its size, and Rule.Cascade keys to Product and ProductCategoryAttribute, so each row ties one
 * product to one category attribute.
 */
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Products;

public class ProductAttributeRecordBuilder : EllevikEntityBuilder<ProductAttributeRecord> {
	public override void MapEntity(FluentMigrator.Builders.Create.Table.CreateTableExpressionBuilder table) {
		// Column names come from nameof, so renaming a property also renames its column.
		table
			.WithColumn(nameof(ProductAttributeRecord.Key)).AsString(100).NotNullable()
			.WithColumn(nameof(ProductAttributeRecord.Value)).AsString(int.MaxValue).Nullable()
			.WithColumn(nameof(ProductAttributeRecord.ProductId)).AsInt32().ForeignKey<Product>(null, null, Rule.Cascade)
			.WithColumn(nameof(ProductAttributeRecord.ProductAttributeId)).AsInt32().ForeignKey<ProductCategoryAttribute>(null, null, Rule.Cascade);
	}
}
