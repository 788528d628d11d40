/*
 * Maps News articles: a required Gid and 100-character Title, optional short and full content, an
 * optional provider name and URL, short optional meta fields, and a NewsCategoryId tied to the
 * NewsCategory table.
 */
using FluentMigrator.Builders;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.NewsCenter
{
    public class NewsBuilder : EllevikEntityBuilder<News>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // AllContent passes int.MaxValue as its length, which asks for the provider's largest
            // text type rather than a fixed cap. The meta title, keywords and description use the
            // same 25, 25 and 50 limits as NewsCategory.
            table.WithColumn(nameof(News.Gid)).AsGuid().NotNullable()
                .WithColumn(nameof(News.Title)).AsString(100).NotNullable()
                .WithColumn(nameof(News.ShortContent)).AsString(200).Nullable()
                .WithColumn(nameof(News.AllContent)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(News.Provider)).AsString(50).Nullable()
                .WithColumn(nameof(News.ProviderUrl)).AsString(800).Nullable()
                .WithColumn(nameof(News.MetaTitle)).AsString(25).Nullable()
                .WithColumn(nameof(News.MetaKeywords)).AsString(25).Nullable()
                .WithColumn(nameof(News.MetaDescription)).AsString(50).Nullable()
                .WithColumn(nameof(News.NewsCategoryId)).AsInt32().ForeignKey<NewsCategory>(null, null, Rule.Cascade);
        }

        #endregion
    }
}
