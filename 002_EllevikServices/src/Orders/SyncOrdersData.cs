/*
 * Carries one order, with its product and picture lists, as a plain data object.
 */
using System.Collections.Generic;

namespace Ellevik.Services.Orders
{
    public class SyncOrdersData
    {
        /// <summary>
        /// Both lists start empty, so callers can add items without null checks.
        /// </summary>
        public SyncOrdersData()
        {
            OrderProductList = new List<OrderProductData>();
            OrderPictureList = new List<OrderPictureData>();
        }
        public string Gid { get; set; }
        public string OrderNo { get; set; }
        /// <summary>
        /// 产品类别关键字
        /// </summary>
        public string CategoryName { get; set; }
        public string SalesName { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// The planned completion date is held as a string, not a DateTime, so its format is
        /// whatever the sender writes.
        /// </summary>
        public string PlannedCompletionDateUtc { get; set; }
        public string Description { get; set; }
        public IList<OrderProductData> OrderProductList { get; set; }
        public IList<OrderPictureData> OrderPictureList { get; set; }
    }
}
