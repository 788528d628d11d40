/*
 * Persists bill-of-materials rows for order products. Each row is keyed by order product, parent
 * product and category BOM entry, and holds a ProductId and a Number. Plain CRUD calls go straight
 * to the repository. InsertOrUpdateAsync finds the oldest row with the same three keys and either
 * copies the new values onto it or inserts the passed entity.
 */
using Ellevik.Core.Domain.Orders;
using Ellevik.Data;

namespace Ellevik.Services.Orders
{

    public class OrderProductBomService : IOrderProductBomService
    {

        private readonly IRepository<OrderProductBom> _orderProductBomRepository;

        public OrderProductBomService(IRepository<OrderProductBom> orderProductBomRepository)
        {
            _orderProductBomRepository = orderProductBomRepository;
        }

        public async Task InsertAsync(OrderProductBom entity)
        {
            await _orderProductBomRepository.InsertAsync(entity);
        }

        public async Task UpdateAsync(OrderProductBom entity)
        {
            await _orderProductBomRepository.UpdateAsync(entity);
        }

        public async Task DeleteAsync(OrderProductBom entity)
        {
            await _orderProductBomRepository.DeleteAsync(entity);
        }

        public async Task DeleteAsync(IList<OrderProductBom> entities)
        {
            if (entities is null)
                return;
            await _orderProductBomRepository.DeleteAsync(entities);
        }

        public async Task<OrderProductBom> GetEntityByIdAsync(int id)
        {
            return await _orderProductBomRepository.GetByIdAsync(id, cache => default);

        }

        /// <summary>
        /// Matches on order product and category BOM only, not on ParentProductId. If several
        /// parents share a category entry, the row with the lowest Id is returned, or null if none
        /// matches.
        /// </summary>
        public async Task<OrderProductBom> GetOrderProductBomAsync(int orderProductId, int categoryBomId)
        {

            return await _orderProductBomRepository.Table
                .Where(opb => opb.OrderProductId == orderProductId)
                .Where(opb => opb.ProductCategoryBomId == categoryBomId)
                .OrderBy(opb => opb.Id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// The match needs all three keys to be equal. For example, an entity with OrderProductId
        /// 7, ParentProductId 0 and ProductCategoryBomId 4 updates an existing (7, 0, 4) row but
        /// causes an insert if only (7, 2, 4) exists.
        /// </summary>
        public async Task InsertOrUpdateAsync(OrderProductBom orderProductBom)
        {
            var list = _orderProductBomRepository.Table
               .Where(opb => opb.OrderProductId == orderProductBom.OrderProductId)
               .Where(opb => opb.ParentProductId == orderProductBom.ParentProductId)
               .Where(opb => opb.ProductCategoryBomId == orderProductBom.ProductCategoryBomId)
               .OrderBy(opb => opb.Id);

            if (list.Count() > 0)
            {
                // On an update only ProductId and Number are copied onto the stored row. The
                // passed entity is not saved and gets no Id.
                var item = list.FirstOrDefault();
                item.ProductId = orderProductBom.ProductId;
                item.Number = orderProductBom.Number;

                await UpdateAsync(item);
            }
            else
            {
                // Inserts the caller's own instance.
                await InsertAsync(orderProductBom);
            }
        }

        public async Task<IList<OrderProductBom>> GetListAsync(int orderProductId)
        {
            return await _orderProductBomRepository.Table
              .Where(opb => opb.OrderProductId == orderProductId)
              .OrderBy(opb => opb.Id).ToListAsync();
        }

        /// <summary>
        /// Returns the rows of every listed order product together, ordered by Id.
        /// </summary>
        public async Task<IList<OrderProductBom>> GetListAsync(int[] orderProductIds)
        {
            return await _orderProductBomRepository.Table
                .Where(opb => orderProductIds.Contains(opb.OrderProductId))
                .OrderBy(opb => opb.Id).ToListAsync();

        }

    }
}
