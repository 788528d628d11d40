using Ellevik.Core;
using Ellevik.Core.Domain.Directory;

namespace Ellevik.Services.Directory;

/// <summary>
/// 城市/区服务接口
/// </summary>
public partial interface ICityAreaService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(CityArea entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(CityArea entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(CityArea entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<CityArea> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <param name="showHidden">是否展示逻辑删除数据</param>
    /// <returns>IList CityArea</returns>
    Task<IPagedList<CityArea>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue,
        bool showHidden = false);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="CityId">城市Id</param>
    /// <returns></returns>
    Task<IList<CityArea>> GetListAsync(int CityId = 0);
}
