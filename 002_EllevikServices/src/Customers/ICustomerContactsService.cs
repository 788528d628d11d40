using Ellevik.Core;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers;

/// <summary>
/// 客户联系人表 服务接口
/// </summary>
public partial interface ICustomerContactsService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(CustomerContacts entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(CustomerContacts entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(CustomerContacts entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<CustomerContacts> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="gid"></param>
    Task<CustomerContacts> GetCustomerContactsByGidAsync(Guid gid);

    /// <summary>
    /// 获取客户联系人表数据分页列表
    /// </summary>
    /// <param name="customerId">客户ID</param>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <param name="showHidden">是否展示逻辑删除数据</param>
    /// <returns>IList CustomerContacts</returns>
    Task<IPagedList<CustomerContacts>> GetPagedListAsync(int customerId = 0,
        int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);
}
