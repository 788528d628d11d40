using System.Data;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Reports;
using Ellevik.Core.Domain.Stores;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Reports;

/// <summary>
/// YearMonthStat表构建器
/// </summary>
public class YearMonthStatBuilder : EllevikEntityBuilder<YearMonthStat>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Each row belongs to a store, and deleting the store deletes its YearMonthStat rows.
        table.WithColumn(nameof(YearMonthStat.StoreId)).AsInt32().ForeignKey<Store>(onDelete: Rule.Cascade);
    }
}
