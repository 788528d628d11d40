/*
 * Declares the TopicItem table, entries belonging to one Topic, with a required title, optional
 * subtitle, description, icon name and target URL, and an integer column linking to the Topic.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Topics;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Topics
{
    /// <summary>
    /// 主题项目映射生成器
    /// </summary>
    public class TopicItemBuilder : EllevikEntityBuilder<TopicItem>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Only Title is NotNullable; Description uses int.MaxValue for unbounded text,
            // TargetUrl allows 800 characters, and TopicId is tied to Topic by the project's
            // ForeignKey extension.
            table.WithColumn(nameof(TopicItem.Title)).AsString(100).NotNullable()
                .WithColumn(nameof(TopicItem.Subtitle)).AsString(100).Nullable()
                .WithColumn(nameof(TopicItem.Description)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(TopicItem.IconName)).AsString(50).Nullable()
                .WithColumn(nameof(TopicItem.TargetUrl)).AsString(800).Nullable()
                .WithColumn(nameof(TopicItem.TopicId)).AsInt32().ForeignKey<Topic>();
        }
    }
}
