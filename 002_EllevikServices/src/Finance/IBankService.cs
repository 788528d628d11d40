using Ellevik.Core;
using Ellevik.Core.Domain.Finance;

namespace Ellevik.Services.Finance;

public partial interface IBankService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(Bank entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(Bank entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(Bank entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<Bank> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="userinfoId">用户Id</param>
    /// <param name="searchText">搜索词</param>
    /// <param name="showHidden">显示隐藏数据</param>
    /// <returns></returns>
    Task<IList<Bank>> GetListAsync(int userinfoId, string searchText = "", bool showHidden = false);
}
