using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core;
using Ellevik.Data;

namespace Ellevik.Services.Finance;

/// <summary>
/// 支付方式服务
/// </summary>
public partial interface IPaymentMethodService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">实体类</param>
    Task InsertAsync(PaymentMethod entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">实体类</param>
    Task UpdateAsync(PaymentMethod entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">实体类</param>
    Task DeleteAsync(PaymentMethod entity);

    /// <summary>
    /// 根据id获取实体类
    /// </summary>
    /// <param name="id">实体类序列号</param>
    /// <returns></returns>
    Task<PaymentMethod> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取分类列表
    /// </summary>
    /// <param name="showHidden">是否展示隐藏</param>
    /// <returns>列表</returns>
    Task<IList<PaymentMethod>> GetListAsync(bool showHidden = false);
}
