/*
 * Maps SupplierQuotation to a minimum and maximum area price plus cascading foreign keys to
 * Userinfo, ProductCategory, Supplier and Currency.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Suppliers;

/// <summary>
/// SupplierQuotation表构建器
/// </summary>
public class SupplierQuotationBuilder : EllevikEntityBuilder<SupplierQuotation>
{
    /// <summary>
    /// AreaMinPrice and AreaMaxPrice use precision 18 and scale 4, so they hold values such as
    /// 0.1234 with up to 14 digits before the point. Deleting any referenced user, category,
    /// supplier or currency cascades to its quotations. SupplierProductPrice rows that point at a
    /// quotation follow the ForeignKey default instead.
    /// </summary>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        //为AreaMinPrice和AreaMaxPrice属性设置字段类型
        table.WithColumn(nameof(SupplierQuotation.AreaMinPrice)).AsDecimal(18,4)
             .WithColumn(nameof(SupplierQuotation.AreaMaxPrice)).AsDecimal(18, 4);

        //为UserinfoId属性添加外键
        table.WithColumn(nameof(SupplierQuotation.UserinfoId)).AsInt32().ForeignKey<Userinfo>(onDelete: Rule.Cascade);

        //为ProductCategoryId属性添加外键
        table.WithColumn(nameof(SupplierQuotation.ProductCategoryId)).AsInt32().ForeignKey<ProductCategory>(onDelete: Rule.Cascade);

        //为SupplierId属性添加外键
        table.WithColumn(nameof(SupplierQuotation.SupplierId)).AsInt32().ForeignKey<Supplier>(onDelete: Rule.Cascade);

        //为CurrencyId属性添加外键
        table.WithColumn(nameof(SupplierQuotation.CurrencyId)).AsInt32().ForeignKey<Currency>(onDelete: Rule.Cascade);
    }

}
