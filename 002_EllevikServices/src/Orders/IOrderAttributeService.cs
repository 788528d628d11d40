using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Orders;

namespace Ellevik.Services.Orders;

/// <summary>
/// 订单属性服务接口
/// </summary>
public partial interface IOrderAttributeService
{
    /// <summary>
    /// 获取订单属性列表（按Id）
    /// </summary>
    /// <param name="onlyListDisplay">仅列表显示的属性（订单属性都在列表显示，不筛选）</param>
    Task<IList<OrderAttribute>> GetListAsync(bool onlyListDisplay = false);
}
