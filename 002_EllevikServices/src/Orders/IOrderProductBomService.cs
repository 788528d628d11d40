/*
 * Declares asynchronous storage and lookup for OrderProductBom entries, which are tied to an order
 * product and looked up within it by a category BOM id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Orders;

namespace Ellevik.Services.Orders;

public interface IOrderProductBomService
{
    Task InsertAsync(OrderProductBom entity);

    Task UpdateAsync(OrderProductBom entity);

    Task DeleteAsync(OrderProductBom entity);

    Task DeleteAsync(IList<OrderProductBom> entities);

    Task<OrderProductBom> GetEntityByIdAsync(int id);

    /// <summary>
    /// Returns one entry for the given order product and category BOM pair.
    /// </summary>
    Task<OrderProductBom> GetOrderProductBomAsync(int orderProductId, int categoryBomId);

    Task InsertOrUpdateAsync(OrderProductBom orderProductBom);

    Task<IList<OrderProductBom>> GetListAsync(int orderProductId);

    Task<IList<OrderProductBom>> GetListAsync(int[] orderProductIds);
}
