/*
 * Carries the filters and results for a paged list of purchase products: the order Gid, category,
 * currency, dates and type narrow the query, and each row is a string-keyed dictionary so the set
 * of columns can vary.
 */
using System;
using System.Collections.Generic;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Purchases
{
    public record PurchaseProductPagedListModel : BasePagedModel
    {
        public string Gid { get; set; }

        public int ProductCategoryId { get; set; }

        public int CostCurrencyId { get; set; }

        public string PlannedCompletionDate { get; set; }

        public string CompletedDate { get; set; }

        public int Type { get; set; }

        public ProductListPreModel TableHeadTitles { get; set; }

        public IEnumerable<SelectListItem> CurrencyList { get; set; }

        public List<Dictionary<string, object>> PurchaseProductList { get; set; }

        public PurchaseProductPagedListModel()
        {
            // Starts empty, not null, so callers can add rows directly.
            PurchaseProductList = new List<Dictionary<string, object>>();
        }
    }
}
