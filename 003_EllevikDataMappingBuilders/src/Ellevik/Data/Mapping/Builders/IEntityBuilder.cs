using FluentMigrator.Builders.Create.Table;

namespace Ellevik.Data.Mapping.Builders;

/// <summary>
/// 实体建表映射
/// </summary>
public partial interface IEntityBuilder
{
    /// <summary>
    /// 定义实体的列
    /// </summary>
    void MapEntity(CreateTableExpressionBuilder table);
}
