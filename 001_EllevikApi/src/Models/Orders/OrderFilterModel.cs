/*
 * Carries order search criteria: order, customer and contract text fields plus attribute values
 * keyed by string.
 */
using Ellevik.Api.Framework.Models;
using System.Collections.Generic;

namespace Ellevik.Api.Models.Orders;

/// <summary>
/// 订单搜索条件
/// </summary>
public record OrderFilterModel
{
    /// <summary>
    /// 初始化
    /// </summary>
    public OrderFilterModel()
    {

        // Starts empty rather than null, though the setter still accepts null.
        AttributeValues = new Dictionary<string, object>();
    }
    public string? OrderNo { get; set; }
    public string? CustomerName { get; set; }
    public string? ContractNo { get; set; }
    public string? OrderAttributeHtml { get; set; }
    public Dictionary<string, object>? AttributeValues { get; set; }

}
