using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Customers;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Customers;

/// <summary>
/// 客户服务接口
/// </summary>
public partial interface ICustomerService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(Customer entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(Customer entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(Customer entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<Customer> GetEntityByIdAsync(int id);

    /// <summary>
    /// 根据客户编号获取客户
    /// </summary>
    /// <param name="customerGid"></param>
    /// <returns></returns>
    Task<Customer> GetCustomerByGuidAsync(Guid customerGid);

    /// <summary>
    /// 获取客户表数据分页列表
    /// </summary>
    /// <param name="customerStatus">客户状态</param>
    /// <param name="userinfoIds">负责ID数组</param>
    /// <param name="searchText">搜索内容</param>   
    /// <param name="filterStr">过滤条件</param>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <returns>IList Customer</returns>
    Task<IPagedList<Customer>> GetPagedListAsync(CustomerStatus customerStatus,
        int[] userinfoIds = null, string searchText = "", string filterStr = "",
        int pageIndex = 0, int pageSize = int.MaxValue);

    /// <summary>
    /// 获取客户集合
    /// </summary>
    /// <param name="searchText">搜索内容</param>
    /// <param name="number">获取条数</param>
    /// <param name="sortType">排序条件</param>
    /// <returns>IList Customer</returns>
    Task<IList<Customer>> GetListAsync(int userinfoId,
        string searchText = "", int number = 8, bool onlyActive = true,
        SortType sortType = SortType.CreatedOnDesc);

    /// <summary>
    /// 隐藏客户
    /// </summary>
    /// <param name="entity"></param>
    Task HideCustomerAsync(Customer entity);

    /// <summary>
    /// 根据名称获取客户
    /// </summary>
    /// <param name="customerName"></param>
    /// <returns></returns>
    Task<Customer> GetCustomerByNameAsync(string customerName);

    /// <summary>
    /// 获取客户
    /// </summary>
    /// <param name="customerNo"></param>
    /// <returns></returns>
    Task<Customer> GetCustomerByNoAsync(string customerNo);

    /// <summary>
    /// 获取下一个客户编号
    /// </summary>
    /// <returns></returns>
    Task<string> CreateNewCustomerNoAsync();

    /// <summary>
    /// 获取列表
    /// </summary>
    /// <returns></returns>
    Task<IEnumerable<SelectListItem>> GetSortTypeSelectListAsync();
}
