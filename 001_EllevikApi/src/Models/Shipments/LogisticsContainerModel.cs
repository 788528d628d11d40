using System.Collections.Generic;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Shipments;

/// <summary>
/// 物流详情中的集装箱及其装柜产品
/// </summary>
public record LogisticsContainerModel : BaseEllevikModel
{
    /// <summary>
    /// 集装箱Id
    /// </summary>
    public int LogisticsContainerId { get; set; }

    /// <summary>
    /// 集装箱编号
    /// </summary>
    public string ContainerNo { get; set; }

    /// <summary>
    /// 集装箱关闭编号
    /// </summary>
    public string SealNo { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 集装箱物流列表
    /// </summary>
    public IList<LogisticsContainerProductListModel> LogisticsContainerProductList { get; set; }

    /// <summary>
    /// 装柜总数量
    /// </summary>
    public string TotalShippedQuantity { get; set; }

    /// <summary>
    /// 装柜总重量（含单位）
    /// </summary>
    public string TotalWeight { get; set; }
}
