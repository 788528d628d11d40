/*
 * Declares asynchronous storage and lookup for OrderProductAttributeValue records. Records are
 * found by their own id or by the owning order product's id. The upsert takes an order product id,
 * a product attribute id and a string value rather than an entity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Orders;

namespace Ellevik.Services.Orders;

public interface IOrderProductAttributeValueService
{
    Task InsertAsync(OrderProductAttributeValue entity);

    Task UpdateAsync(OrderProductAttributeValue entity);

    Task InsertOrUpdateAttributeValueAsync(int orderProductId, int productAttributeId, string value);

    Task DeleteAsync(OrderProductAttributeValue entity);

    Task DeleteAsync(IList<OrderProductAttributeValue> entities);

    Task<OrderProductAttributeValue> GetEntityByIdAsync(int id);

    /// <summary>
    /// The array overload lets callers fetch values for several order products in one call.
    /// </summary>
    Task<IList<OrderProductAttributeValue>> GetListAsync(int[] orderProductIds);

    Task<IList<OrderProductAttributeValue>> GetListAsync(int orderProductId);
}
