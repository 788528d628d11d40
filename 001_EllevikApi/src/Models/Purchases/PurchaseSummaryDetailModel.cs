/*
 * Gathers the header details of one purchase summary (category, names, company, order numbers,
 * preparer and creation date) together with column definitions and a paged table of its products.
 */
using System.Collections.Generic;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;

namespace Ellevik.Api.Models.Purchases
{
    public record PurchaseSummaryDetailModel
    {
        public int ProductCategoryId { get; set; }

        public string PanelHeadTitle { get; set; }

        public string SystemName { get; set; }

        public string Name { get; set; }

        public string CompanyName { get; set; }

        public string OrderNos { get; set; }

        public string PreparedByRealname { get; set; }

        public string CreatedDate { get; set; }

        public IList<TableOptionsModel> PurchaseProductListHead { get; set; }

        public ProductDisplayFieldPagedListModel PurchaseProductList { get; set; }

        public PurchaseSummaryDetailModel()
        {
            // Both are created here, so a new record holds an empty header list and an empty table
            // rather than null.
            PurchaseProductListHead = new List<TableOptionsModel>();
            PurchaseProductList = new ProductDisplayFieldPagedListModel();
        }
    }
}
