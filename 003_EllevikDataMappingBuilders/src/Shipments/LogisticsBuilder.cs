/*
 * Maps Logistics to a record with a required GUID, a required LogisticsNo string and an optional
 * company name. It also has foreign keys to Userinfo, Contract, Currency and DeliveryType.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Shipments;

/// <summary>
/// Logistics表构建器
/// </summary>
public class LogisticsBuilder : EllevikEntityBuilder<Logistics>
{
    /// <summary>
    /// Each foreign key passes Rule.Cascade for deletes. Removing a referenced user, contract,
    /// currency or delivery type also removes its Logistics rows. The cascading keys in
    /// LogisticsContainer and LogisticsFreightForwarder then remove their dependent rows as well.
    /// </summary>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        //为Gid属性设置字段类型
        table.WithColumn(nameof(Logistics.Gid)).AsGuid().NotNullable()
             //为LogisticsNo属性设置字段类型
             .WithColumn(nameof(Logistics.LogisticsNo)).AsString(50).NotNullable()
             //为LogisticsCompany属性设置字段类型
             .WithColumn(nameof(Logistics.LogisticsCompany)).AsString(200).Nullable();

        //为UserinfoId属性添加外键
        table.WithColumn(nameof(Logistics.UserinfoId)).AsInt32().ForeignKey<Userinfo>(onDelete: Rule.Cascade);

        //为ContractId属性添加外键
        table.WithColumn(nameof(Logistics.ContractId)).AsInt32().ForeignKey<Contract>(onDelete: Rule.Cascade);

        //为CurrencyId属性添加外键
        table.WithColumn(nameof(Logistics.CurrencyId)).AsInt32().ForeignKey<Currency>(onDelete: Rule.Cascade);

        //为DeliveryTypeId属性添加外键
        table.WithColumn(nameof(Logistics.DeliveryTypeId)).AsInt32().ForeignKey<DeliveryType>(onDelete: Rule.Cascade);
    }

}
