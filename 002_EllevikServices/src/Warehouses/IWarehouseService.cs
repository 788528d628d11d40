using Ellevik.Core;
using Ellevik.Core.Domain.Warehouses;

namespace Ellevik.Services.Warehouses;

public partial interface IWarehouseService
{
    /// <summary>
    /// 添加门店仓库
    /// </summary>    
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(Warehouse entity);

    /// <summary>
    /// 修改门店仓库
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(Warehouse entity);

    /// <summary>
    /// 删除门店仓库
    /// </summary>
    /// <param name="entity">门店仓库</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(Warehouse entity);

    /// <summary>
    /// 获取门店仓库
    /// </summary>
    /// <param name="id">门店仓库编号</param>
    /// <returns>任务线程</returns>
    Task<Warehouse> GetEntityByIdAsync(int id);

    /// <summary>
    ///  分页获取门店仓库
    /// </summary> 
    /// <param name="productId">产品编号</param>
    /// <param name="pageIndex">当前页</param> 
    /// <param name="pageSize">每页显示数量</param>  
    /// <param name="showUsable">显示可用</param>
    /// <returns>任务线程</returns>
    Task<IPagedList<Warehouse>> GetPagedListAsync(int productId = 0, int pageIndex = 0, int pageSize = int.MaxValue, bool showUsable = true);

    /// <summary>
    /// 获取门店仓库
    /// </summary>
    /// <param name="QRCode">仓库编码</param>
    /// <returns></returns>
    Task<Warehouse> GetEntityByQRCodeAsync(string QRCode);
}
