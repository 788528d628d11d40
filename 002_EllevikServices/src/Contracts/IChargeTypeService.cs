using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Services.Contracts;

/// <summary>
/// 费用类型服务接口
/// </summary>
public partial interface IChargeTypeService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(ChargeType entity);

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="entity"></param>
    Task UpdateAsync(ChargeType entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    Task DeleteAsync(ChargeType entity);

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="id"></param>
    Task<ChargeType> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取集合
    /// </summary>
    /// <param name="isIncome">是否是收入类型，收入类型:True，支出类型:False</param>
    /// <param name="showHidden"></param>
    /// <returns></returns>
    Task<IList<ChargeType>> GetListAsync(bool isIncome, bool showHidden = false);
}
