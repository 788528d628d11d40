/*
 * Declares the Topic table's columns: a required title of up to 100 characters, an optional
 * description and an optional icon name of up to 50 characters.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Topics;

namespace Ellevik.Data.Mapping.Builders.Topics
{
    /// <summary>
    /// 主题映射生成器
    /// </summary>
    public class TopicBuilder : EllevikEntityBuilder<Topic>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Passing int.MaxValue as the length asks FluentMigrator for the largest string type
            // the database offers, so Description has no practical length cap.
            table.WithColumn(nameof(Topic.Title)).AsString(100).NotNullable()
                .WithColumn(nameof(Topic.Description)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(Topic.IconName)).AsString(50).Nullable();
        }
    }
}
