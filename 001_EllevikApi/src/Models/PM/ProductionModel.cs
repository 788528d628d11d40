using System.Collections.Generic;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.PM;

/// <summary>
/// 生产单数据模型
/// </summary>
public record ProductionModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public ProductionModel()
    {
        // The driver choice list starts empty, not null, so options can be added right away. Each
        // string key may appear once: Add with an existing key throws, while the indexer silently
        // replaces the earlier value.
        DeliveryUserinfoList = new Dictionary<string, int>();        
    }

    /// <summary>
    /// Gid
    /// </summary>
    public string? Gid { get; set; }

    /// <summary>
    /// 生产单编号
    /// </summary>
    public string? ProductionNo { get; set; }

    /// <summary>
    /// 生产日期
    /// </summary>
    public string? ProductionDate { get; set; }

    /// <summary>
    /// 配送司机用户账号ID
    /// </summary>
    public int? DeliveryUserinfoId { get; set; }

    /// <summary>
    /// 配送次数
    /// </summary>
    public int DeliveryTimes { get; set; }

    /// <summary>
    /// 配送司机名称
    /// </summary>
    public string? Realname { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// 配送司机选择列表
    /// </summary>
    public Dictionary<string, int>? DeliveryUserinfoList { get; set; }
}
