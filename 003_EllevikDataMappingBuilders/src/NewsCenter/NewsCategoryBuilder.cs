/*
 * Maps NewsCategory with a required 50-character name and optional meta title, keywords and
 * description of 25, 25 and 50 characters. News rows reference this table through NewsCategoryId.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.NewsCenter;

namespace Ellevik.Data.Mapping.Builders.NewsCenter
{
    public class NewsCategoryBuilder : EllevikEntityBuilder<NewsCategory>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(NewsCategory.NewsCategoryName)).AsString(50).NotNullable()
                .WithColumn(nameof(NewsCategory.MetaTitle)).AsString(25).Nullable()
                .WithColumn(nameof(NewsCategory.MetaKeywords)).AsString(25).Nullable()
                .WithColumn(nameof(NewsCategory.MetaDescription)).AsString(50).Nullable();
        }

        #endregion
    }
}
