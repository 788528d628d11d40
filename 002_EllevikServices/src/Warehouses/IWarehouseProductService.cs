using Ellevik.Core;
using Ellevik.Core.Domain.Warehouses;

namespace Ellevik.Services.Warehouses;

public partial interface IWarehouseProductService
{
    /// <summary>
    /// 添加门店仓库产品
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(WarehouseProduct entity);

    /// <summary>
    /// 修改门店仓库产品
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(WarehouseProduct entity);

    /// <summary>
    /// 删除门店仓库产品
    /// </summary>
    /// <param name="entity">门店仓库产品</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(WarehouseProduct entity);

    /// <summary>
    /// 获取门店仓库产品
    /// </summary>
    /// <param name="id">门店仓库产品编号</param>
    /// <returns>任务线程</returns>
    Task<WarehouseProduct> GetEntityByIdAsync(int id);

    /// <summary>
    ///  分页获取门店仓库产品
    /// </summary> 
    /// <param name="productId">产品编号</param>
    /// <param name="pageIndex">当前页</param> 
    /// <param name="pageSize">每页显示数量</param>  
    /// <param name="showUsable">显示可用</param>
    /// <returns>任务线程</returns>
    Task<IPagedList<WarehouseProduct>> GetPagedListAsync(int productId = 0, int pageIndex = 0, int pageSize = int.MaxValue, bool showUsable = true);

    /// <summary>
    ///  入库
    /// </summary>
    /// <param name="warehouseType">仓库类型</param>
    /// <param name="warehouseOperationType">仓库操作类型</param>
    /// <param name="warehouseId">仓库编号</param>
    /// <param name="productId">产品编号</param>
    /// <param name="quantity">数量</param>
    /// <param name="batchNumber">批次编号</param>
    /// <param name="description">描述</param>
    /// <param name="orderId">订单编号</param>
    /// <returns>任务线程</returns>
    Task<bool> InStockAsync(WarehouseType warehouseType, WarehouseOperationType warehouseOperationType, int warehouseId, int productId, decimal quantity, string batchNumber,
        string description, int orderId = 0);

    /// <summary>
    /// 出库
    /// </summary>
    /// <param name="warehouseType">仓库类型</param>
    /// <param name="warehouseOperationType">仓库操作类型</param>
    /// <param name="warehouseId">仓库编号</param>
    /// <param name="productId">产品编号</param>
    /// <param name="quantity">数量</param>
    /// <param name="batchNumber">批次编号</param>
    /// <param name="description">描述</param>
    /// <returns>任务线程</returns>
    Task<bool> OutStockAsync(WarehouseType warehouseType, WarehouseOperationType warehouseOperationType, int warehouseId, int productId, decimal quantity, string batchNumber, string description);

    /// <summary>
    /// 批量处理门店仓库产品剩余数量
    /// </summary>
    /// <param name="productId">产品编号</param>
    /// <returns></returns>
    Task CalculateProductQuantityAsync(int productId);
}
