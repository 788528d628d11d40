/*
 * Holds one container's data for a shipment view: its Gid, Id, ContainerNo and SealNo, the product
 * rows loaded into it, table headers, a paged list of order products and an untyped file list. The
 * constructor gives the three collections empty values so callers can read them without null
 * checks; OrderPictureList starts null.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
namespace Ellevik.Api.Models.Shipments
{
    public class LogisticsContainerProductModel
    {
        public LogisticsContainerProductModel()
        {
            this.HeaderData = Array.Empty<TableOptionsModel>();
            this.OrderProductList = new ProductDisplayFieldPagedListModel();
            // An empty collection expression for an IList target creates a List, so rows can be
            // added to it directly.
            this.LogisticsContainerProductList = [];
        }

        /// <summary>
        /// 集装箱GID
        /// </summary>
        public string Gid { get; set; } = default!;

        /// <summary>
        /// 集装箱Id
        /// </summary>
        public int LogisticsContainerId { get; set; }

        /// <summary>
        /// 集装箱编号
        /// </summary>
        public string? ContainerNo { get; set; }

        /// <summary>
        /// 集装箱关闭编号
        /// </summary>
        public string? SealNo { get; set; }

        /// <summary>
        /// 集装箱物流列表
        /// </summary>
        public IList<LogisticsContainerProductListModel> LogisticsContainerProductList { get; set; }

        /// <summary>
        /// 列表标头
        /// </summary>
        public IEnumerable<TableOptionsModel> HeaderData { get; set; }

        /// <summary>
        /// 集装箱选择的订单产品列表
        /// </summary>
        public ProductDisplayFieldPagedListModel OrderProductList { get; set; }
        /// <summary>
        /// 集装箱文件列表
        /// </summary>
        public object OrderPictureList { get; set; }
    }
}
