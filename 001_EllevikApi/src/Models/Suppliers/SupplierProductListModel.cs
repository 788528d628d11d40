/*
 * Paged record whose product items are untyped objects; the constructor starts that list empty
 * rather than null.
 */
using System.Collections.Generic;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Suppliers
{
   public record SupplierProductListModel : BasePagedModel
    {
        public IList<object> ProductItemList { get; set; }

        public SupplierProductListModel()
        {
            ProductItemList = new List<object>();
        }
    }
}
