using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Services.Shipments;

/// <summary>
/// 货代公司接口
/// </summary>
public partial interface IFreightForwarderService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">货代公司实体类</param>
    Task InsertAsync(FreightForwarder entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">货代公司实体类</param>
    Task UpdateAsync(FreightForwarder entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">货代公司实体类</param>
    Task DeleteAsync(FreightForwarder entity);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>货代公司实体类</returns>
    Task<FreightForwarder> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="onlyActive">是否只检索生效列表</param>
    /// <returns>值列表</returns>
    Task<IList<FreightForwarder>> GetListAsync(bool onlyActive = true);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="searchName">搜索文本</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="onlyActive">搜索已生效货代商</param>
    /// <returns>值列表</returns>
    Task<IPagedList<FreightForwarder>> GetPagedListAsync(string searchName = "", int pageIndex = 0, int pageSize = int.MaxValue, bool onlyActive = false);
}
