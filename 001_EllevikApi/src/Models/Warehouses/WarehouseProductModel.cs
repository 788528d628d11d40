/*
 * Warehouse product entry tying a product id to its quantity, batch number, QR code, order id and
 * status id, on the entity base.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Warehouses
{
    /// <summary>
    /// 仓库商品模型
    /// </summary>
    public record WarehouseProductModel : BaseEllevikEntityModel
    {
        public int ProductId { get; set; }
        /// <summary>
        /// The explicit zero matches the decimal default.
        /// </summary>
        public decimal Quantity { get; set; } = 0;
        public string BatchNumber { get; set; }
        public string QRCode { get; set; }
        public int OrderId { get; set; } = 0;
        public int WarehouseProductStatusId { get; set; }
    }
}
