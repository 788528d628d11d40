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
        // StoreId 0 holds the rows of all stores together, so the column is no foreign key.
        table.WithColumn(nameof(YearMonthStat.StoreId)).AsInt32();
    }
}
