using System.Threading.Tasks;
using Ellevik.Core.Domain.Stores;

namespace Ellevik.Core;

/// <summary>
/// 门店上下文
/// </summary>
public partial interface IStoreContext
{
    /// <summary>
    /// 当前门店
    /// </summary>
    Task<Store> GetCurrentStoreAsync();

    /// <summary>
    /// 当前门店（同步）
    /// </summary>
    Store GetCurrentStore();

    /// <summary>
    /// 设置所作用的门店Id（0 表示全部门店）
    /// </summary>
    Task<int> GetActiveStoreScopeConfigurationAsync();
}
