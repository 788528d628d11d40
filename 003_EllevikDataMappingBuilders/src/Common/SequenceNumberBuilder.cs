/*
 * Declares the SequenceNumber table, mapping only KeyGroup here as a required string of at most 50
 * characters.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Common;

namespace Ellevik.Data.Mapping.Builders.Common;

public class SequenceNumberBuilder : EllevikEntityBuilder<SequenceNumber>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(SequenceNumber.KeyGroup)).AsString(50).NotNullable();
    }
}
