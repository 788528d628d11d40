/*
 * Adds Type and SearchText strings to BaseSourceModel; both stay null unless set.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Suppliers
{
    public record SupplierQuotationListPreModel : BaseSourceModel
    {
        public string Type { get; set; }

        public string SearchText { get; set; }
    }
}
