using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Services.Shipments;

/// <summary>
/// 物流集装箱表接口
/// </summary>
public partial interface ILogisticsContainerService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">物流集装箱表实体类</param>
    Task InsertAsync(LogisticsContainer entity);

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entities">物流集装箱表列表</param>
    Task InsertAsync(IList<LogisticsContainer> entities);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">物流集装箱表实体类</param>
    Task UpdateAsync(LogisticsContainer entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entities">物流集装箱表列表</param>
    Task UpdateAsync(IList<LogisticsContainer> entities);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">物流集装箱表实体类</param>
    Task DeleteAsync(LogisticsContainer entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entities">物流集装箱表列表</param>
    Task DeleteAsync(IList<LogisticsContainer> entities);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>物流集装箱表实体类</returns>
    Task<LogisticsContainer> GetEntityByIdAsync(int id);

    /// <summary>
    /// 创建物流集装箱
    /// </summary>
    /// <param name="logisticsId">物流Id</param>
    /// <param name="contractId">合同合同</param>
    /// <param name="containerNo">集装箱号</param>
    /// <param name="sealNo">封条号</param>
    Task<LogisticsContainer> CreateLogisticsContainerAsync(int logisticsId, int contractId, string containerNo, string sealNo);

    /// <summary>
    /// 获取物流集装箱表列表
    /// </summary>
    /// <param name="logisticsId">物流Id</param>
    Task<IList<LogisticsContainer>> GetListAsync(int logisticsId);

    /// <summary>
    /// 获取物流集装箱表列表
    /// </summary>
    /// <param name="contractId">合同Id</param>
    /// <param name="onlyCompleteShipped">是否只检索物流完成列表</param>
    Task<IList<LogisticsContainer>> GetListByContractIdAsync(int contractId, bool onlyCompleteShipped = false);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="showHidden">指示是否检索隐藏记录的值</param>
    /// <returns>IPagedList</returns>
    Task<IPagedList<LogisticsContainer>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);
}
