/*
 * Declares the YearMonthStatRecord table, whose rows belong to a YearMonthStat through a key
 * declared with Rule.Cascade: a StatType of up to 20 characters, an AssoId integer, a Key of up to
 * 100 characters and a Value with two decimal places, all required.
 */
using Ellevik.Core.Domain.Reports;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Reports;

public class YearMonthStatRecordBuilder : EllevikEntityBuilder<YearMonthStatRecord> {
	public override void MapEntity(FluentMigrator.Builders.Create.Table.CreateTableExpressionBuilder table) {
		table
			.WithColumn(nameof(YearMonthStatRecord.StatType)).AsString(20).NotNullable()
			.WithColumn(nameof(YearMonthStatRecord.AssoId)).AsInt32().NotNullable()
			.WithColumn(nameof(YearMonthStatRecord.Key)).AsString(100).NotNullable()
			.WithColumn(nameof(YearMonthStatRecord.Value)).AsDecimal(18, 2).NotNullable()
			.WithColumn(nameof(YearMonthStatRecord.YearMonthStatId)).AsInt32().ForeignKey<YearMonthStat>(null, null, Rule.Cascade);
	}
}
