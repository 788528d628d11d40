using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Orders;
using Ellevik.Data;

namespace Ellevik.Services.Orders;

/// <summary>
/// 订单属性服务
/// </summary>
public partial class OrderAttributeService : IOrderAttributeService
{
    #region Fields

    private readonly IRepository<OrderAttribute> _orderAttributeRepository;

    #endregion

    #region Ctor

    public OrderAttributeService(IRepository<OrderAttribute> orderAttributeRepository)
    {
        _orderAttributeRepository = orderAttributeRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 获取订单属性列表（按Id）
    /// </summary>
    public virtual async Task<IList<OrderAttribute>> GetListAsync(bool onlyListDisplay = false)
    {
        return await _orderAttributeRepository.Table.OrderBy(oa => oa.Id).ToListAsync();
    }

    #endregion
}
