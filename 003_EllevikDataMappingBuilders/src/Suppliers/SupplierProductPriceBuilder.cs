/*
 * Maps SupplierProductPrice, which holds a price for a product within a SupplierQuotation.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Suppliers;

/// <summary>
/// SupplierProductPrice表构建器
/// </summary>
public class SupplierProductPriceBuilder : EllevikEntityBuilder<SupplierProductPrice>
{
    /// <summary>
    /// Price uses scale 2, so a value such as 12.3456 cannot be stored exactly, while the
    /// quotation's area prices keep four decimals. Both foreign keys use the ForeignKey default
    /// delete rule.
    /// </summary>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        //为Price属性设置字段类型
        table.WithColumn(nameof(SupplierProductPrice.Price)).AsDecimal(18,2);

        //为SupplierQuotationId属性添加外键
        table.WithColumn(nameof(SupplierProductPrice.SupplierQuotationId)).AsInt32().ForeignKey<SupplierQuotation>();

        //为ProductId属性添加外键
        table.WithColumn(nameof(SupplierProductPrice.ProductId)).AsInt32().ForeignKey<Product>();
    }

}
