using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers;

/// <summary>
/// 我的品牌服务接口
/// </summary>
public partial interface ICustomerBrandService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(CustomerBrand entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(CustomerBrand entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(CustomerBrand entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<CustomerBrand> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="customerId">客户ID</param>
    /// <param name="searchText">搜索内容</param>
    /// <returns></returns>
    Task<IList<CustomerBrand>> GetListAsync(int customerId, string searchText = "");
}
