using Ellevik.Core;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers;

/// <summary>
/// 地址管理表 服务接口
/// </summary>
public partial interface IAddressService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(Address entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(Address entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(Address entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<Address> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取地址管理表数据分页列表
    /// </summary>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <param name="showHidden">是否展示逻辑删除数据</param>
    /// <returns>IList Address</returns>
    Task<IPagedList<Address>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue,
        bool showHidden = false);
}
