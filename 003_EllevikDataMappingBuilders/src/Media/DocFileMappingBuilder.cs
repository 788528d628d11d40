/*
 * Maps DocFileMapping rows. Each row pairs a required Gid and a 50-character FileKeyGroup with a
 * DocFileId that references the DocFile table.
 */
using FluentMigrator.Builders;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Media;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Media
{
    public class DocFileMappingBuilder : EllevikEntityBuilder<DocFileMapping>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // ForeignKey comes from the project's Data.Extensions, and Rule.Cascade is passed to
            // it for the DocFile reference.
            table.WithColumn(nameof(DocFileMapping.Gid)).AsGuid().NotNullable()
                .WithColumn(nameof(DocFileMapping.FileKeyGroup)).AsString(50).NotNullable()
                .WithColumn(nameof(DocFileMapping.DocFileId)).AsInt32().ForeignKey<DocFile>(null, null, Rule.Cascade);
        }

        #endregion
    }
}
