using Ellevik.Core;
using Ellevik.Core.Domain.Warehouses;

namespace Ellevik.Services.Warehouses;

public partial interface IWarehouseProductRecordService
{
    /// <summary>
    /// 插入历史记录
    /// </summary>
    /// <param name="WarehouseProductId"></param>
    /// <param name="UserinfoId"></param>
    /// <param name="batchNumber"></param> 
    /// <param name="Quantity"></param>
    /// <param name="isStockIn"></param>
    /// <param name="description"></param> 
    /// <param name="warehouseOperationType"></param> 
    /// <param name="orderId"></param> 
    /// <returns></returns>
    Task InsertHistoryAsync(int WarehouseProductId, int UserinfoId, string batchNumber, decimal Quantity, bool isStockIn, string description, WarehouseOperationType warehouseOperationType, int orderId = 0);

    /// <summary>
    /// 修改入库出库记录
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(WarehouseProductRecord entity);

    /// <summary>
    /// 删除入库出库记录
    /// </summary>
    /// <param name="entity">入库出库记录</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(WarehouseProductRecord entity);

    /// <summary>
    ///  分页获取入库出库记录
    /// </summary> 
    /// <param name="warehouseProductId">门店仓库产品编号</param>
    /// <param name="pageIndex">当前页</param> 
    /// <param name="pageSize">每页显示数量</param>  
    /// <param name="showUsable">显示可用</param>
    /// <returns>任务线程</returns>
    Task<IPagedList<WarehouseProductRecord>> GetPagedListAsync(int warehouseProductId = 0, int pageIndex = 0, int pageSize = int.MaxValue, bool showUsable = true);

    /// <summary>
    /// 获取最新的存放便签
    /// </summary>
    /// <returns></returns>
    Task<WarehouseProductRecord> GetLastPackNoteAsync();
}
