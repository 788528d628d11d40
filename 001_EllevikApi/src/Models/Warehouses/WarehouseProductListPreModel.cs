/*
 * Warehouse product list request that adds a type value and search text to the base source model.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Warehouses
{
    /// <summary>
    /// 仓库商品列表模型--前端
    /// </summary>
    public record WarehouseProductListPreModel : BaseSourceModel
    {
        public string Type { get; set; }
        public string SearchText { get; set; }
    }
}
