/*
 * Maps DocFileType to two required 50-character strings, FileKeyGroup and DocFileTypeName.
 * FileKeyGroup has the same name and length as the DocFileMapping column.
 */
using FluentMigrator.Builders;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Media;

namespace Ellevik.Data.Mapping.Builders.Media
{
    public class DocFileTypeBuilder : EllevikEntityBuilder<DocFileType>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(DocFileType.FileKeyGroup)).AsString(50).NotNullable()
                .WithColumn(nameof(DocFileType.DocFileTypeName)).AsString(50).NotNullable();
        }
        #endregion
    }
}
