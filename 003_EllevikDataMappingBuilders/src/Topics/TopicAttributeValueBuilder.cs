/*
 * Declares the TopicAttributeValue table: a required value text of up to 500 characters and an
 * integer column linking each value to its TopicAttribute.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Topics;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Topics
{
    /// <summary>
    /// 主题属性值映射生成器
    /// </summary>
    public class TopicAttributeValueBuilder : EllevikEntityBuilder<TopicAttributeValue>
    {
        /// <summary>
        /// 映射实体
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Unlike the supplier and workflow value builders, this column name is the AttributeId
            // property name itself, not passed through NameCompatibilityManager.
            table.WithColumn(nameof(TopicAttributeValue.Name)).AsString(500).NotNullable()
                .WithColumn(nameof(TopicAttributeValue.AttributeId)).AsInt32().ForeignKey<TopicAttribute>();
        }
    }
}
