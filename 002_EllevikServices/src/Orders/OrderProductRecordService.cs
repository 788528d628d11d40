/*
 * Manages free-form key/value records attached to order products, each tagged with a language.
 * LanguageId 0 is matched alongside a specific language. SaveOrderProductRecordAsync lowercases
 * the key and then inserts, updates or deletes depending on whether a record exists and whether
 * the value is blank. GetPagedListAsync takes its language from IWorkContext instead of a
 * parameter. UpdateKeysAsync renames a key on every record. GetValueAsync reads one value with no
 * language filter, returning an empty string when nothing matches.
 */
using Ellevik.Core;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Orders;
using Ellevik.Data;

    namespace Ellevik.Services.Orders
{

    public class OrderProductRecordService : IOrderProductRecordService
    {
        #region Fields

        private readonly IRepository<OrderProductRecord> _orderProductRecordRepository;
        /// <summary>
        /// Used only by GetPagedListAsync to get the current working language.
        /// </summary>
        private readonly IWorkContext _workContext;

        #endregion

        #region Ctor

        public OrderProductRecordService(IRepository<OrderProductRecord> orderProductRecordRepository,
            IWorkContext workContext)
        {
            _orderProductRecordRepository = orderProductRecordRepository;
            _workContext = workContext;
        }

        #endregion


        #region Methods


        public virtual async Task InsertOrderProductRecordAsync(OrderProductRecord orderProductRecord)
        {

            await _orderProductRecordRepository.InsertAsync(orderProductRecord);
        }


        public virtual async Task UpdateOrderProductRecordAsync(OrderProductRecord orderProductRecord)
        {

            await _orderProductRecordRepository.UpdateAsync(orderProductRecord);
        }


        public virtual async Task DeleteOrderProductRecordAsync(OrderProductRecord orderProductRecord)
        {

            await _orderProductRecordRepository.DeleteAsync(orderProductRecord);
        }


        public virtual async Task DeleteAsync(IList<OrderProductRecord> orderProductRecords)
        {

            await _orderProductRecordRepository.DeleteAsync(orderProductRecords);
        }

        public virtual async Task<OrderProductRecord> GetOrderProductRecordByIdAsync(int orderProductRecordId)
        {
            return await _orderProductRecordRepository.GetByIdAsync(orderProductRecordId, cache => default);
        }


        /// <summary>
        /// An orderProductId of 0 or an empty key makes the call return without doing anything. A
        /// blank value means "remove", so this one method handles insert, update and delete.
        /// </summary>
        public virtual async Task SaveOrderProductRecordAsync(int orderProductId, string key, string value, int languageId)
        {
            if (orderProductId == 0 || string.IsNullOrEmpty(key))
                return;

            // Keys saved here are stored in lower case: "Color" is stored as "color".
            // GetValueAsync and UpdateKeysAsync compare the key exactly as passed.
            key = key.ToLower();
            // Lookup reads the table directly, matching LanguageId 0 or languageId regardless of
            // the working language.
            var orderProductRecord = await _orderProductRecordRepository.Table
                .Where(opc => opc.OrderProductId == orderProductId)
                .Where(opc => (opc.LanguageId == 0 || opc.LanguageId == languageId) && (opc.Key.Equals(key)))
                .OrderBy(opc => opc.Id)
                .FirstOrDefaultAsync();

            // A matching row found with LanguageId 0 is updated or deleted in place and keeps
            // LanguageId 0.
            if (orderProductRecord is not null)
            {

                if (string.IsNullOrWhiteSpace(value))
                {
                    await DeleteOrderProductRecordAsync(orderProductRecord);
                }
                else if (!orderProductRecord.Value.Equals(value))
                {
                    orderProductRecord.Value = value;
                    await UpdateOrderProductRecordAsync(orderProductRecord);
                }
            }
            else
            {
                // A blank value with no existing record has nothing to delete, so nothing is
                // written.
                if (string.IsNullOrWhiteSpace(value))
                    return;

                // New records take the passed languageId, so a record is shared across languages
                // only when languageId 0 is passed.
                orderProductRecord = new OrderProductRecord
                {
                    OrderProductId = orderProductId,
                    Key = key,
                    Value = value,
                    LanguageId = languageId
                };
                await InsertOrderProductRecordAsync(orderProductRecord);
            }

        }


        /// <summary>
        /// The default pageSize of int.MaxValue returns every matching record on one page.
        /// </summary>
        public virtual async Task<IPagedList<OrderProductRecord>> GetPagedListAsync(int orderProductId,
            int pageIndex = 0, int pageSize = int.MaxValue, bool getOnlyTotalCount = false, bool includeDeleted = false)
        {

            var language = await _workContext.GetWorkingLanguageAsync();

            return await _orderProductRecordRepository.GetAllPagedAsync(query =>
            {
                query = query.Where(op => op.OrderProductId == orderProductId);
                // Without a working language the query is not filtered by language, so records in
                // every language are returned.
                if (language is not null)
                {
                    query = query.Where(op => op.LanguageId == 0 || op.LanguageId == language.Id);
                }
                query = query.OrderBy(op => op.Id);

                return query;
            }, pageIndex, pageSize, getOnlyTotalCount, includeDeleted);
        }


        /// <summary>
        /// Renames the key on every record whose key exactly equals original_key, across all order
        /// products and languages. The match is case-sensitive as written and the new key is not
        /// lowercased.
        /// </summary>
        public virtual async Task UpdateKeysAsync(string key, string original_key)
        {
            var keys = await _orderProductRecordRepository.Table
                .Where(m => m.Key.Equals(original_key))
                .OrderBy(m => m.Id)
                .ToListAsync();

            foreach (var _key in keys)
            {
                _key.Key = key;
            }
            // All renamed records are written in one repository call. If nothing matched, an empty
            // list is passed.
            await _orderProductRecordRepository.UpdateAsync(keys, false);
        }


        /// <summary>
        /// Any language matches here. The lowest-Id record with this key wins.
        /// </summary>
        public virtual async Task<string> GetValueAsync(int orderProductId, string key)
        {
            var query = _orderProductRecordRepository.Table
                .Where(opr => opr.OrderProductId == orderProductId)
                .Where(m => m.Key.Equals(key))
                .OrderBy(m => m.Id);

            // An empty string, not null, tells callers that no record exists. The Any check and
            // FirstOrDefault each run a separate query.
            if (!query.Any())
            {
                return "";
            }

            return (await query.FirstOrDefaultAsync()).Value;

        }
        #endregion



    }
}
