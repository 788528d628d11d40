using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Services.Products;

/// <summary>
/// 自定义字段数据接口
/// </summary>
public partial interface IProductFieldRecordService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">自定义字段数据实体类</param>
    Task InsertAsync(ProductFieldRecord entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">自定义字段数据实体类</param>
    Task UpdateAsync(ProductFieldRecord entity);

    /// <summary>
    /// 创建或添加
    /// </summary>
    /// <param name="productId">商品编号</param>
    /// <param name="languageId">语言编号</param>
    /// <param name="key">键</param>
    /// <param name="value">值</param>
    /// <param name="description">描述</param>
    Task InsertOrUpdateProductFieldRecordAsync(int productId, int languageId, string key, string value, string description);

    /// <summary>
    /// 批量保存数据到产品数据库
    /// </summary>
    /// <param name="productId">产品编号</param>
    Task BatchInsertOrUpdateAsync(int productId);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">自定义字段数据实体类</param>
    Task DeleteAsync(ProductFieldRecord entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entities">自定义字段数据列表</param>
    /// <param name="publishEvent">指示是否发布事件通知的值</param>
    Task DeleteAsync(List<ProductFieldRecord> entities, bool publishEvent = true);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>自定义字段数据实体类</returns>
    Task<ProductFieldRecord> GetEntityByIdAsync(int id);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="productId">产品编号</param>
    /// <param name="languageId">语言编号</param>
    /// <param name="key">键</param>
    /// <returns>数据</returns>
    Task<ProductFieldRecord> GetProductFieldRecordByKeyAsync(int productId, int languageId, string key);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="productId">产品编号</param>
    /// <param name="languageId">语言编号</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="showHidden">指示是否检索隐藏记录的值</param>
    /// <returns>IPagedList</returns>
    Task<IPagedList<ProductFieldRecord>> GetPagedListAsync(int productId = 0, int languageId = 0, int pageIndex = 0, int pageSize = int.MaxValue,
        bool showHidden = false);

    /// <summary>
    /// 获取自定义字段数据列表
    /// </summary>
    /// <param name="productId">产品编号</param>
    /// <param name="languageId">语言编号</param>
    Task<List<ProductFieldRecord>> GetListAsync(int productId, int languageId = 0);
    
    /// <summary>
    /// 更新字段键
    /// </summary>
    Task UpdateKeysAsync(string key, string original_key);
}
