/*
 * Stores attribute values attached to order products, one value per pair of order product and
 * product attribute. Each call goes straight to the injected repository.
 * InsertOrUpdateAttributeValueAsync chooses between an insert and an update by checking for an
 * existing row. The list reads filter by order product and return rows ordered by Id.
 */
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Orders;
using Ellevik.Data;

namespace Ellevik.Services.Orders
{
    public class OrderProductAttributeValueService : IOrderProductAttributeValueService
    {
        private readonly IRepository<OrderProductAttributeValue> _orderProductAttributeRepository;

        public OrderProductAttributeValueService(IRepository<OrderProductAttributeValue> orderProductAttributeRepository)
        {
            _orderProductAttributeRepository = orderProductAttributeRepository;
        }

        public async Task InsertAsync(OrderProductAttributeValue entity)
        {
            await _orderProductAttributeRepository.InsertAsync(entity);
        }

        public async Task UpdateAsync(OrderProductAttributeValue entity)
        {
            await _orderProductAttributeRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Upserts by the pair of order product and product attribute. For example, with
        /// orderProductId 5, productAttributeId 3 and existing rows Id 10 and Id 12, only row 10
        /// gets the new value and row 12 is left as it is.
        /// </summary>
        public async Task InsertOrUpdateAttributeValueAsync(int orderProductId, int productAttributeId, string value)
        {
            // Stays an IQueryable, so the Count call and the FirstOrDefault call below each run
            // their own query.
            var list = _orderProductAttributeRepository.Table
                .Where(opa => opa.OrderProductId == orderProductId)
                .Where(opa => opa.ProductAttributeId == productAttributeId)
                .OrderBy(opa => opa.Id);

            // No match means the pair has no value yet, so a new row is built with exactly these
            // three fields.
            if (list.Count() == 0)
            {
                var attributeValue = new OrderProductAttributeValue
                {
                    OrderProductId = orderProductId,
                    ProductAttributeId = productAttributeId,
                    AttributeValue = value
                };
                await InsertAsync(attributeValue);
            }
            else
            {
                // Because of the OrderBy on Id, this is the oldest matching row.
                var attributeValue = list.FirstOrDefault();
                attributeValue.AttributeValue = value;
                await UpdateAsync(attributeValue);
            }
        }

        public async Task DeleteAsync(OrderProductAttributeValue entity)
        {
            await _orderProductAttributeRepository.DeleteAsync(entity);
        }

        public async Task DeleteAsync(IList<OrderProductAttributeValue> entities)
        {
            // A null list returns without a repository call.
            if (entities is null)
                return;
            await _orderProductAttributeRepository.DeleteAsync(entities);
        }

        public async Task<OrderProductAttributeValue> GetEntityByIdAsync(int id)
        {
            return await _orderProductAttributeRepository.GetByIdAsync(id, cache => default);

        }

        public async Task<IList<OrderProductAttributeValue>> GetListAsync(int[] orderProductIds)
        {
            // A null or empty id array returns an empty list without running a query.
            if (orderProductIds == null || orderProductIds.Length == 0)
            {
                return [];
            }

            // Returns the rows of every order product whose id is in the array, in one list
            // ordered by Id rather than grouped by order product.
            return await _orderProductAttributeRepository.Table
                .Where(opa => orderProductIds.Contains(opa.OrderProductId))
                .OrderBy(opa => opa.Id).ToListAsync();
        }

        public async Task<IList<OrderProductAttributeValue>> GetListAsync(int orderProductId)
        {
            return await _orderProductAttributeRepository.Table
                    .Where(opa => opa.OrderProductId == orderProductId)
                    .OrderBy(opa => opa.Id).ToListAsync();
        }

    }
}
