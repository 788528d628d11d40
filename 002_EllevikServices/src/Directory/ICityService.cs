using Ellevik.Core;
using Ellevik.Core.Domain.Directory;

namespace Ellevik.Services.Directory;

/// <summary>
/// 城市服务接口
/// </summary>
public partial interface ICityService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(City entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(City entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(City entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<City> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取城市数据分页列表
    /// </summary>
    /// <param name="StateProvinceId">省编号</param>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <param name="showHidden">是否展示逻辑删除数据</param>
    /// <returns>IList City</returns>
    Task<IPagedList<City>> GetPagedListAsync(int StateProvinceId = 0, int pageIndex = 0, int pageSize = int.MaxValue,
        bool showHidden = false);

    /// <summary>
    /// 根据名称获取城市ID
    /// </summary>
    /// <param name="Name">名称</param>
    /// <returns></returns>
    Task<int> GetCityIdFromNameAsync(string Name);
}
