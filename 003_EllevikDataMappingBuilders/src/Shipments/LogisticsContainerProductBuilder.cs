/*
 * Maps LogisticsContainerProduct as a link between a LogisticsContainer and an OrderProduct,
 * holding just the two foreign keys.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Shipments
{
    /// <summary>
    /// LogisticsContainerProduct表构建器
    /// </summary>
    public class LogisticsContainerProductBuilder : EllevikEntityBuilder<LogisticsContainerProduct>
    {
        /// <summary>
        /// Unlike the other shipment builders, these keys pass no onDelete rule, so delete
        /// behaviour is whatever ForeignKey uses when none is given.
        /// </summary>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            //为LogisticsContainerId属性添加外键
            table.WithColumn(nameof(LogisticsContainerProduct.LogisticsContainerId)).AsInt32().ForeignKey<LogisticsContainer>()
                 //为OrderProductId属性添加外键
                 .WithColumn(nameof(LogisticsContainerProduct.OrderProductId)).AsInt32().ForeignKey<OrderProduct>();
        }
    }
}
