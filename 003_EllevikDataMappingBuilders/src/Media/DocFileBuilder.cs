/*
 * Defines the DocFile table's columns: file name, virtual path and MIME type are required, while
 * the download URL may be null. Text is capped at 50, 200, 800 and 200 characters.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Media;

namespace Ellevik.Data.Mapping.Builders.Media
{
    public class DocFileBuilder : EllevikEntityBuilder<DocFile>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(DocFile.Filename)).AsString(50).NotNullable()
                .WithColumn(nameof(DocFile.VirtualPath)).AsString(200).NotNullable()
                .WithColumn(nameof(DocFile.DownloadUrl)).AsString(800).Nullable()
                .WithColumn(nameof(DocFile.MimeType)).AsString(200).NotNullable();
        }

        #endregion
    }
}
