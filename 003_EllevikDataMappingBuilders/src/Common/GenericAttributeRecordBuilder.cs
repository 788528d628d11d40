/*
 * Declares the GenericAttributeRecord table: a required KeyGroup and Key of up to 100 characters
 * each, and an optional Value whose length is given as int.MaxValue.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Common;

namespace Ellevik.Data.Mapping.Builders.Common;

public class GenericAttributeRecordBuilder : EllevikEntityBuilder<GenericAttributeRecord>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(GenericAttributeRecord.KeyGroup)).AsString(100).NotNullable()
            .WithColumn(nameof(GenericAttributeRecord.Key)).AsString(100).NotNullable()
            .WithColumn(nameof(GenericAttributeRecord.Value)).AsString(int.MaxValue).Nullable();
    }
}
