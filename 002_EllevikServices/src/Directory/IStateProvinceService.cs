using Ellevik.Core;
using Ellevik.Core.Domain.Directory;

namespace Ellevik.Services.Directory;

/// <summary>
/// 省服务接口
/// </summary>
public partial interface IStateProvinceService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(StateProvince entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(StateProvince entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(StateProvince entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<StateProvince> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取省数据分页列表
    /// </summary>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <param name="showHidden">是否展示逻辑删除数据</param>
    /// <returns>IList StateProvince</returns>
    Task<IPagedList<StateProvince>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue,
        bool showHidden = false);
}
