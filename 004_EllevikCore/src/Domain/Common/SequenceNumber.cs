using System;

namespace Ellevik.Core.Domain.Common;

/// <summary>
/// 流水号
/// </summary>
public partial class SequenceNumber : BaseEntity
{
    /// <summary>
    /// 键组
    /// </summary>
    public string KeyGroup { get; set; }

    /// <summary>
    /// 号码
    /// </summary>
    public int Number { get; set; }

    /// <summary>
    /// 取号用户标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
