using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Warehouses
{
    /// <summary>
    /// 仓库商品列表
    /// </summary>
    public record WarehouseProductPagedListModel : BasePagedModel
    {
    }
}
