using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core;
using Ellevik.Data;

namespace Ellevik.Services.Finance;

/// <summary>
/// 活期账户类型服务
/// </summary>
public partial interface ICurrentAccountTypeService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">实体类</param>
    Task InsertAsync(CurrentAccountType entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">实体类</param>
    Task UpdateAsync(CurrentAccountType entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">实体类</param>
    Task DeleteAsync(CurrentAccountType entity);

    /// <summary>
    /// 根据id获取实体类
    /// </summary>
    /// <param name="id">实体类序列号</param>
    /// <returns></returns>
    Task<CurrentAccountType> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取分类列表
    /// </summary>
    /// <param name="isAccountIncome">是否收入</param>
    /// <param name="showHidden">是否展示隐藏</param>
    /// <returns>列表</returns>
    Task<IList<CurrentAccountType>> GetListAsync(bool isAccountIncome, bool showHidden = false);

    /// <summary>
    /// 获取分类列表不分是否收入
    /// </summary>
    /// <param name="showHidden">展示隐藏</param>
    Task<IList<CurrentAccountType>> GetListAsync(bool showHidden = false);
}
