/*
 * Maps PictureMapping to a table with a required GUID, a required 50-character key group and a
 * PictureId integer column declared with ForeignKey<Picture>().
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Media;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Media
{
    public class PictureMappingBuilder : EllevikEntityBuilder<PictureMapping>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(PictureMapping.Gid)).AsGuid().NotNullable()
                .WithColumn(nameof(PictureMapping.PictureKeyGroup)).AsString(50).NotNullable()
                .WithColumn(nameof(PictureMapping.PictureId)).AsInt32()
                .ForeignKey<Picture>();
        }
    }
}
