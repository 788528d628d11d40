namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 客户列表类型
/// </summary>
public enum CustomerStatus
{
    /// <summary>
    /// 所有
    /// </summary>
    正常 = 0,

    /// <summary>
    /// 个人
    /// </summary>
    Mine = 1,

    /// <summary>
    /// 平台
    /// </summary>
    Shared = 2,

    /// <summary>
    /// 离职
    /// </summary>
    Public = 3
}
