/*
 * Maps LogisticsContainer to two optional 50-character strings and cascading foreign keys to
 * Logistics and Contract.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Shipments;

/// <summary>
/// LogisticsContainer表构建器
/// </summary>
public class LogisticsContainerBuilder : EllevikEntityBuilder<LogisticsContainer>
{
    /// <summary>
    /// A container points to its contract directly as well as through its Logistics row. Deleting
    /// either the contract or the logistics record therefore deletes the container.
    /// </summary>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        //为ContainerNo属性设置字段类型
        table.WithColumn(nameof(LogisticsContainer.ContainerNo)).AsString(50).Nullable()
             //为SealNo属性设置字段类型
             .WithColumn(nameof(LogisticsContainer.SealNo)).AsString(50).Nullable();

        //为LogisticsId属性添加外键
        table.WithColumn(nameof(LogisticsContainer.LogisticsId)).AsInt32().ForeignKey<Logistics>(onDelete: Rule.Cascade);

        //为ContractId属性添加外键
        table.WithColumn(nameof(LogisticsContainer.ContractId)).AsInt32().ForeignKey<Contract>(onDelete: Rule.Cascade);

    }

}
