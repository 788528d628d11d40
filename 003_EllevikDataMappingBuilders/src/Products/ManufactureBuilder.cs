/*
 * Declares the Manufacture table's columns on a FluentMigrator table builder: a required name of
 * at most 50 characters and a ProductCategory key declared with Rule.Cascade.
 */
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Products;

public class ManufactureBuilder : EllevikEntityBuilder<Manufacture> {
	public override void MapEntity(FluentMigrator.Builders.Create.Table.CreateTableExpressionBuilder table) {
		table
			.WithColumn(nameof(Manufacture.ManufactureName)).AsString(50).NotNullable()
			.WithColumn(nameof(Manufacture.ProductCategoryId)).AsInt32().ForeignKey<ProductCategory>(null, null, Rule.Cascade);
	}
}
