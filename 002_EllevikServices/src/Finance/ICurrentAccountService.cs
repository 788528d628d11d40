using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core;
using Ellevik.Data;
using Ellevik.Services.Common.Parameters;
using Ellevik.Services.Common;

namespace Ellevik.Services.Finance;

/// <summary>
/// 活期账户服务
/// </summary>
public partial interface ICurrentAccountService
{
    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <param name="deleted">是否从回收站转入的</param>
    Task InsertAsync(CurrentAccount entity, bool deleted = false);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity">实体类</param>
    Task UpdateAsync(CurrentAccount entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity">实体类</param>
    Task DeleteAsync(CurrentAccount entity);

    /// <summary>
    /// 根据id获取实体类
    /// </summary>
    /// <param name="id">实体类序列号</param>
    /// <returns></returns>
    Task<CurrentAccount> GetEntityByIdAsync(int id);

    /// <summary>
    /// 根据guid获取实体类
    /// </summary>
    /// <param name="currentAccountGuid">实体类guid</param>
    /// <returns></returns>
    Task<CurrentAccount> GetCurrentAccountByGuidAsync(Guid currentAccountGuid);

    /// <summary>
    /// 获取分类分页列表
    /// </summary>
    /// <param name="pageIndex">分页号</param>
    /// <param name="pageSize">分页数</param>
    /// <returns>分页列表</returns>
    Task<IPagedList<CurrentAccount>> GetPagedListAsync(int currentAccountTypeId = default, int bankId = default, int? customerId = 0, decimal minMoney = default, decimal maxMoney = default, DateTime? startDate = default, DateTime? endDate = default, int userinfoId = default, int[] salesIds = default, bool isContractIncome = false, int status = default, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue, SortType sortType = SortType.CreatedOnDesc);

    /// <summary>
    /// 生成银行流水号
    /// </summary>
    /// <param name="firstLetter">首字母</param>
    /// <returns></returns>
    Task<string> GenerateCurrentAccountNumberAsync(string firstLetter = "");
}
