namespace Ellevik.Core.Domain.Finance;

/// <summary>
/// 往来账查询状态（CurrentAccountService.GetPagedListAsync 的 status 参数）
/// </summary>
public enum CurrentAccountStatus
{
    /// <summary>
    /// 未认领（无业务员）
    /// </summary>
    Unclaimed = 1,

    /// <summary>
    /// 未分配完
    /// </summary>
    UnAllotment = 3
}
