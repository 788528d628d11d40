using System;

namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 客户日志
/// </summary>
public partial class CustomerLog : BaseEntity
{
    /// <summary>
    /// 内容
    /// </summary>
    public string Comment { get; set; }

    /// <summary>
    /// 日志类型
    /// </summary>
    public string LogType { get; set; }

    /// <summary>
    /// 用户标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 客户标识
    /// </summary>
    public int CustomerId { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
