using System;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 角色
/// </summary>
public partial class Role : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 角色名称
    /// </summary>
    public string RoleName { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 站点标识（0 为全部站点）
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
