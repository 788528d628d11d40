using Ellevik.Core;
using Ellevik.Core.Domain.Directory;

namespace Ellevik.Services.Directory;

/// <summary>
/// 国家服务接口
/// </summary>
public partial interface ICountryService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(Country entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(Country entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(Country entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<Country> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取国家集合
    /// </summary>
    /// <param name="searchText">搜索词</param>
    /// <param name="number">获取数量</param>
    /// <param name="showHidden">是否展示逻辑删除数据</param>
    /// <param name="showFree">Show free country in the list?</param>
    /// <returns>IList Country</returns>
    Task<IList<Country>> GetListAsync(string continent = "", string searchText = "", int number = 8,
         bool showHidden = false, bool showFree = true);

    /// <summary>
    /// 获取国家数据分页列表
    /// </summary>
    /// <param name="searchText">搜索词</param>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <returns>IList Country</returns>
    Task<IPagedList<Country>> GetPagedListAsync(string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue);

}
