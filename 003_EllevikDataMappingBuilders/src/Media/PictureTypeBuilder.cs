/*
 * Maps PictureType to a table with two required 50-character strings, the key group and the type
 * name.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Media;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Media
{
    public class PictureTypeBuilder : EllevikEntityBuilder<PictureType>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(PictureType.PictureKeyGroup)).AsString(50).NotNullable()
                .WithColumn(nameof(PictureType.PictureTypeName)).AsString(50).NotNullable();
        }
    }
}
