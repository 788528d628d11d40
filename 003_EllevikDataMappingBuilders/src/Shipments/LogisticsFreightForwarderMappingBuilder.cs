/*
 * Maps LogisticsFreightForwarder, which ties a Logistics row to a FreightForwarder and two
 * currencies through cascading foreign keys.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Shipments;

/// <summary>
/// LogisticsFreightForwarderMapping表构建器
/// </summary>
public class LogisticsFreightForwarderMappingBuilder : EllevikEntityBuilder<LogisticsFreightForwarder>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // CurrencyId and CurrencyIdOfInland both reference Currency, so one row can name two
        // different currencies. Deleting either of those currencies deletes the row.
        table.WithColumn(nameof(LogisticsFreightForwarder.LogisticsId)).AsInt32().ForeignKey<Logistics>(onDelete: Rule.Cascade)
             .WithColumn(nameof(LogisticsFreightForwarder.FreightForwarderId)).AsInt32().ForeignKey<FreightForwarder>(onDelete: Rule.Cascade)
             .WithColumn(nameof(LogisticsFreightForwarder.CurrencyId)).AsInt32().ForeignKey<Currency>(onDelete: Rule.Cascade)
             .WithColumn(nameof(LogisticsFreightForwarder.CurrencyIdOfInland)).AsInt32().ForeignKey<Currency>(onDelete: Rule.Cascade); ;
    }

}
