/*
 * Adds to the paged model a product entry list, which the constructor starts empty, along with
 * three flags and a fixed quantity value.
 */
#nullable disable
using System.Collections.Generic;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Customers
{
    public record CustomerProductBomListModel : BasePagedModel
    {
        public CustomerProductBomListModel()
        {
            ProductList = new List<CustomerProductBomItem>();
        }

        public bool AutoCreate { get; set; }
        public bool MustSelect { get; set; }
        public bool FiexdQuantityEnable { get; set; }
        public int FiexdQuantity { get; set; }
        public IList<CustomerProductBomItem> ProductList { get; set; }
    }
}
