/*
 * Maps NewsComment as a required comment of up to 800 characters, linked to both a News row and a
 * Userinfo row.
 */
using FluentMigrator.Builders;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.NewsCenter
{
    public class NewsCommentBuilder : EllevikEntityBuilder<NewsComment>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Both foreign keys pass Rule.Cascade to the project's ForeignKey extension. Userinfo
            // comes from the Account domain namespace, which is why it is imported here.
            table.WithColumn(nameof(NewsComment.NewsId)).AsInt32().ForeignKey<News>(null, null, Rule.Cascade)
                .WithColumn(nameof(NewsComment.UserinfoId)).AsInt32().ForeignKey<Userinfo>(null, null, Rule.Cascade)
                .WithColumn(nameof(NewsComment.CommentText)).AsString(800).NotNullable();
        }

        #endregion
    }
}
