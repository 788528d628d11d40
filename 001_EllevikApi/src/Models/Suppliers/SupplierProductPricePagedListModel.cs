using System.Collections.Generic;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;

namespace Ellevik.Api.Models.Suppliers
{
    /// <summary>
    /// Holds one quotation's header fields together with its paged product table; as a record,
    /// with-expressions share the same list and product objects.
    /// </summary>
    public record SupplierProductPricePagedListModel : BasePagedModel
    {
        /// <summary>
        /// 供应商报价单ID
        /// </summary>
        public int SupplierQuotationId { get; set; }

        /// <summary>
        /// 询价单编号
        /// </summary>
        public string QuotationNo { get; set; }

        /// <summary>
        /// 报价单名称
        /// </summary>
        public string Name { get; set; }

        public string AreaPrice { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SupplierId { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        public string SupplierName { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public string CurrencyName { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 供应商-提交人
        /// </summary>
        public string Realname { get; set; }

        /// <summary>
        /// 报价单状态
        /// </summary>
        public int SupplierQuotationStatusId { get; set; }

        /// <summary>
        /// 报价单状态文本
        /// </summary>
        public string SupplierQuotationStatusText { get; set; }

        /// <summary>
        /// Held as text, so any date formatting is done by whoever fills it in.
        /// </summary>
        public string CreatedTime { get; set; }

        /// <summary>
        /// 供应商报价商品列表
        /// </summary>
        public object SupplierProductPriceList { get; set; }

        /// <summary>
        /// 询价商品列表头部
        /// </summary>
        public IList<TableOptionsModel> ProductListHead { get; set; }

        /// <summary>
        /// 采购询价商品列表
        /// </summary>
        public ProductDisplayFieldPagedListModel ProductList { get; set; }

        /// <summary>
        /// Only the product head and product list are pre-created; SupplierProductPriceList stays
        /// null until assigned.
        /// </summary>
        public SupplierProductPricePagedListModel()
        {
            ProductListHead = new List<TableOptionsModel>();
            ProductList = new ProductDisplayFieldPagedListModel();
        }
    }
}
