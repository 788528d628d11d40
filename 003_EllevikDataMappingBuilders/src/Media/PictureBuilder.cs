/*
 * Maps Picture with the same required Filename, VirtualPath and MimeType columns and lengths as
 * DocFile, but with no download URL. Instead it adds optional alt and title attribute text, each
 * up to 100 characters.
 */
using Ellevik.Core.Domain.Media;
using FluentMigrator.Builders;
using FluentMigrator.Builders.Create.Table;

namespace Ellevik.Data.Mapping.Builders.Media
{
    public class PictureBuilder : EllevikEntityBuilder<Picture>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(Picture.Filename)).AsString(50).NotNullable()
                .WithColumn(nameof(Picture.VirtualPath)).AsString(200).NotNullable()
                .WithColumn(nameof(Picture.MimeType)).AsString(200).NotNullable()
                .WithColumn(nameof(Picture.AltAttribute)).AsString(100).Nullable()
                .WithColumn(nameof(Picture.TitleAttribute)).AsString(100).Nullable();
        }
        #endregion
    }
}
