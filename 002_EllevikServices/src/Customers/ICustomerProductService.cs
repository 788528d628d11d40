using Ellevik.Core;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers;

/// <summary>
/// 产品服务接口
/// </summary>
public partial interface ICustomerProductService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(CustomerProduct entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(CustomerProduct entity);

    /// <summary>
    /// 更新列表
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    Task UpdateAsync(IList<CustomerProduct> entities);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(CustomerProduct entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<CustomerProduct> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取客户产品数据分页列表
    /// </summary>
    ///<param name="customerId">客户ID</param>
    /// <param name="productCategoryId">品类ID</param>
    /// <param name="brandId">品牌ID</param>
    /// <param name="customerProductStatusId">状态ID</param>
    /// <param name="stockClassificationStatusId">库存分类状态ID</param>
    /// <param name="searchText">搜索内容</param>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <param name="showHidden">是否展示逻辑删除数据</param>
    /// <returns>IList CustomerProduct</returns>
    Task<IPagedList<CustomerProduct>> GetPagedListAsync(int customerId = 0,
        int productCategoryId = 0, int? brandId = null,
        int customerProductStatusId = 0,
        int stockClassificationStatusId = 0,
        string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

    /// <summary>
    /// 获取客户产品集合
    /// </summary>
    ///<param name="customerId">客户ID</param>
    /// <param name="customerProductStatusId">状态ID</param>  
    /// <param name="searchText">搜索内容</param>
    /// <returns>IList CustomerProduct</returns>
    Task<IList<CustomerProduct>> GetListByCustomerIdAsync(int customerId,
        int productCategoryId = 0, int customerProductStatusId = 0, string searchText = "");

    /// <summary>
    /// 新增客户产品关系
    /// </summary>
    /// <param name="customerId">客户ID</param>
    /// <param name="productId">产品ID</param>
    Task InsertFromOrderAsync(int customerId, int productId, int supplierId);

    /// <summary>
    /// 添加客户产品
    /// </summary>
    /// <param name="customerGid"></param>
    /// <param name="productGid"></param>
    /// <returns></returns>
    Task<bool> AddCustomerProduct(Guid customerGid, Guid productGid);

    /// <summary>
    /// 是否存在关系
    /// </summary>
    /// <param name="productId">产品ID</param>
    /// <returns></returns>
    Task<bool> ExistCustomerProduct(int productId);
}
