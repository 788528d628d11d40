using Ellevik.Core.Domain.Discounts;

namespace Ellevik.Services.Discounts;

/// <summary>
/// 折扣类型服务接口
/// </summary>
public partial interface IDiscountService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(Discount entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(Discount entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(Discount entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<Discount> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="showHidden"></param>
    /// <returns></returns>
    Task<IList<Discount>> GetListAsync(bool showHidden = false);
}
