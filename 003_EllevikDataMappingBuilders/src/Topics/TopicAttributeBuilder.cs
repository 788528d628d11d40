/*
 * Declares the TopicAttribute table's columns for FluentMigrator: a required Name and a required
 * Key, each limited to 50 characters.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Topics;

namespace Ellevik.Data.Mapping.Builders.Topics
{
    /// <summary>
    /// 主题属性映射生成器
    /// </summary>
    public class TopicAttributeBuilder : EllevikEntityBuilder<TopicAttribute>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Both columns are NotNullable, so inserting a TopicAttribute without a Name or Key
            // fails at the database.
            table.WithColumn(nameof(TopicAttribute.Name)).AsString(50).NotNullable()
                .WithColumn(nameof(TopicAttribute.Key)).AsString(50).NotNullable();
        }
    }
}
