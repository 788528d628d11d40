/*
 * Maps SupplierProduct as a link between Supplier and Product with two foreign keys.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Suppliers;

/// <summary>
/// SupplierProduct表构建器
/// </summary>
public class SupplierProductBuilder : EllevikEntityBuilder<SupplierProduct>
{
    /// <summary>
    /// Neither key passes an onDelete rule. Deleting a supplier or product follows the ForeignKey
    /// default rather than the cascade that SupplierQuotation uses.
    /// </summary>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        //为SupplierId属性添加外键
        table.WithColumn(nameof(SupplierProduct.SupplierId)).AsInt32().ForeignKey<Supplier>();

        //为ProductId属性添加外键
        table.WithColumn(nameof(SupplierProduct.ProductId)).AsInt32().ForeignKey<Product>();
    }


}
