using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Services.Shipments;

/// <summary>
/// 物流-货代公司匹配接口
/// </summary>
public partial interface ILogisticsFreightForwarderMappingService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">物流-货代公司匹配实体类</param>
    Task InsertAsync(LogisticsFreightForwarder entity);

    /// <summary>
    /// 创建或修改
    /// </summary>
    /// <param name="logisticsId">物流编号</param>
    /// <param name="freightForwarderIds">货代公司编号</param>
    /// <param name="currencyId">海运费货币</param>
    /// <param name="currencyIdOfInland">国内运费货币</param>
    Task InsertOrUpdateAsync(int logisticsId, int[] freightForwarderIds, int currencyId, int currencyIdOfInland);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">物流-货代公司匹配实体类</param>
    Task UpdateAsync(LogisticsFreightForwarder entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">物流-货代公司匹配实体类</param>
    Task DeleteAsync(LogisticsFreightForwarder entity);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>物流-货代公司匹配实体类</returns>
    Task<LogisticsFreightForwarder> GetEntityByIdAsync(int id);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="logisticsId">物流编号</param>
    /// <param name="freightForwarderId">货代商编号</param>
    /// <returns>实体类</returns>
    Task<LogisticsFreightForwarder> GetLogisticsFreightForwarderMappingAsync(int logisticsId, int freightForwarderId);

    /// <summary>
    /// 查询货代公司信息列表
    /// </summary>
    /// <param name="logisticsId">物流编号</param>
    Task<IList<LogisticsFreightForwarder>> GetListAsync(int logisticsId);

    /// <summary>
    /// 查询货代公司信息列表
    /// </summary>
    /// <param name="freightForwarderId">货代商编号</param>
    /// <param name="logisticsIds">物流编号集合</param>
    Task<IList<LogisticsFreightForwarder>> GetListAsync(int freightForwarderId, int[] logisticsIds, bool onlyNothing = false);

    /// <summary>
    /// 查询货代公司信息列表
    /// </summary>
    /// <param name="contractId">合同编号</param>
    Task<IList<LogisticsFreightForwarder>> GetListByContractIdAsync(int contractId);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="showHidden">指示是否检索隐藏记录的值</param>
    /// <returns>IPagedList</returns>
    Task<IPagedList<LogisticsFreightForwarder>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);
}
