using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Services.Shipments;

/// <summary>
/// 送货方式表接口
/// </summary>
public partial interface IDeliveryTypeService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">送货方式表实体类</param>
    Task InsertAsync(DeliveryType entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">送货方式表实体类</param>
    Task UpdateAsync(DeliveryType entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">送货方式表实体类</param>
    Task DeleteAsync(DeliveryType entity);

    /// <summary>
    /// 查询单个
    /// </summary>
    /// <param name="id">指定编号</param>
    /// <returns>送货方式表实体类</returns>
    Task<DeliveryType> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="showHidden">指示是否检索隐藏记录的值</param>
    /// <returns>值列表</returns>
    Task<IList<DeliveryType>> GetListAsync(bool showHidden = false);
}
