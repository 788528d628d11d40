/*
 * Stores and queries payment records through a payment repository, and filters some lists by the
 * linked contract via a join with the contract repository. The write and lookup methods pass
 * straight through to the repository. The list queries add filters step by step, sort by Id and
 * then materialize the result. The freight methods tie one payment to a logistics id: the first
 * call inserts it, later calls overwrite its freight and user, and the delete method removes it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data;
using Ellevik.Services.Auth;

namespace Ellevik.Services.Finance
{
    public class PaymentService : IPaymentService
    {
        private readonly IRepository<Payment> _paymentRepository;
        private readonly IRepository<Contract> _contractRepository;
        private readonly IAuthService _authService;

        public PaymentService(IRepository<Payment> paymentRepository, IRepository<Contract> contractRepository, IAuthService authService)
        {
            _paymentRepository = paymentRepository;
            _contractRepository = contractRepository;
            _authService = authService;
        }

        public virtual async Task InsertAsync(Payment entity)
        {
            // All four write methods pass true as the repository's second argument, so a change to
            // that flag in one should be mirrored in the others.
            await _paymentRepository.InsertAsync(entity, true);
        }

        public virtual async Task UpdateAsync(Payment entity)
        {
            await _paymentRepository.UpdateAsync(entity, true);
        }

        public virtual async Task UpdateAsync(IList<Payment> entities)
        {
            await _paymentRepository.UpdateAsync(entities, true);
        }

        public virtual async Task DeleteAsync(Payment entity)
        {
            await _paymentRepository.DeleteAsync(entity, true);
        }

        public virtual async Task<Payment> GetEntityByIdAsync(int id)
        {
            return await _paymentRepository.GetByIdAsync(id, cache => null);
        }

        /// <summary>
        /// 查询财务支出列表
        /// </summary>
        /// <param name="contractId">合同ID</param>
        /// <param name="onlyPerforming">是否是正在执行的合同</param>
        /// <param name="userinfoId">用户信息ID</param>
        public virtual async Task<IList<Payment>> GetListAsync(int contractId = 0, bool onlyPerforming = false, int userinfoId = 0)
        {
            // Each filter applies only to a positive id, so 0 (the default) or a negative value
            // skips it; GetListAsync() with no arguments returns every payment.
            var query = _paymentRepository.Table;

            if (contractId > 0)
            {
                query = query.Where(p => p.ContractId == contractId);
            }

            if (userinfoId > 0)
            {
                query = query.Where(p => p.UserinfoId == userinfoId);
            }

            if (onlyPerforming)//是否是正在执行的合同
            {
                // An inner join keeps only payments whose ContractId matches an existing contract
                // whose status is 40; payments with no matching contract row drop out.
                query = query
                   .Join(_contractRepository.Table, p => p.ContractId, c => c.Id, (p, c) => new { p, c })
                   .Where(h => h.c.ContractStatusId == 40)//合同执行中
                   .Select(h => h.p);
            }

            // Ascending Id order gives callers a fixed order across calls.
            query = query.OrderBy(p => p.Id);
            return await query.ToListAsync();
        }

        public virtual async Task<IList<Payment>> GetListByCustomerIdAsync(int customerId, bool onlyPerforming = false)
        {
            // Because the customer filter is an inner join, payments whose contract row is missing
            // are excluded even when onlyPerforming is false.
            var query = _paymentRepository.Table
               .Join(_contractRepository.Table, p => p.ContractId, c => c.Id, (p, c) => new { p, c })
               .Where(h => h.c.CustomerId == customerId)
               .Select(h => h.p);

            if (onlyPerforming)//是否是正在执行的合同
            {
                // Joins the contract table a second time on the same key, so each payment is
                // matched again to its one contract and kept only when that contract's status is
                // 40.
                query = query.Join(_contractRepository.Table, p => p.ContractId, c => c.Id, (p, c) => new { p, c })
                  .Where(h => h.c.ContractStatusId == 40)//合同执行中
                  .Select(h => h.p);
            }

            query = query.OrderBy(p => p.Id);
            return await query.ToListAsync();
        }

        public virtual async Task<IList<Payment>> GetListByContractIdAsync(int contractId, bool onlyPerforming = false)
        {
            // Unlike GetListAsync, contractId is applied as given, so passing 0 returns payments
            // whose ContractId is 0 instead of skipping the filter.
            var query = _paymentRepository.Table.Where(p => p.ContractId == contractId);

            if (onlyPerforming)//是否是正在执行的合同
            {
                query = query
                   .Join(_contractRepository.Table, p => p.ContractId, c => c.Id, (p, c) => new { p, c })
                   .Where(h => h.c.ContractStatusId == 40)//合同执行中
                   .Select(h => h.p);
            }

            query = query.OrderBy(p => p.Id);
            return await query.ToListAsync();
        }

        /// <summary>
        /// 插入应收运费会实时更新（有就更新无则插入）
        /// </summary>
        /// <param name="contractId">合同Id</param>
        /// <param name="logisticsId">物流Id</param>
        /// <param name="receivableFreight">应收运费</param>
        public virtual async Task InsertOrUpdateReceivableFreightAsync(int contractId, int logisticsId, decimal receivableFreight)
        {
            // Only a negative amount or a logistics id of 0 stops the method; for example, a
            // freight of 0 with logistics id 7 still inserts or updates a payment holding 0.
            if (receivableFreight < 0 || logisticsId == 0)//如果运费小于0或物流Id为0则不操作
            {
                return;
            }

            // Read before the branch because both the insert and the update stamp the current
            // user's Id.
            var currentUserinfo = await _authService.GetAuthUserinfoAsync();

            var paymentQuery = _paymentRepository.Table.Where(p => p.LogisticsId == logisticsId);

            // Count runs as its own query, and the else branch queries again for the row it
            // updates.
            if (paymentQuery.Count() == 0)//没有的时候才会插入
            {
                //已经有此物流的不再插入
                var paymentAbout = await _paymentRepository.Table.Where(p => p.ContractId == contractId).OrderBy(p => p.Id).FirstOrDefaultAsync();//用于获取支付方式

                // The new payment takes PaymentMethodId from the lowest-Id payment on the same
                // contract, or 2 if the contract has none; ProgressPaymentId is always 4.
                var payment = new Payment
                {
                    PaymentMethodId = paymentAbout == null ? 2 : paymentAbout.PaymentMethodId,
                    UserinfoId = currentUserinfo.Id,
                    ContractId = contractId,
                    FreightPremium = receivableFreight,
                    ProgressPaymentId = 4,
                    LogisticsId = logisticsId
                };

                await InsertAsync(payment);
            }
            else
            {
                // If several payments share this logistics id, only the first one returned is
                // updated, and the query sets no order that fixes which one that is.
                var paymentFirst = await paymentQuery.FirstOrDefaultAsync();
                paymentFirst.UserinfoId = currentUserinfo.Id;
                paymentFirst.FreightPremium = receivableFreight;
                await UpdateAsync(paymentFirst);
            }
        }

        /// <summary>
        /// 删除应收运费会实时更新
        /// </summary>
        /// <param name="logisticsId">物流Id</param>
        public virtual async Task DeleteReceivableFreightAsync(int logisticsId)
        {
            // A logistics id with no payment is a silent no-op; when there are several matches,
            // only the first is deleted.
            var payment = await _paymentRepository.Table.Where(p => p.LogisticsId == logisticsId).FirstOrDefaultAsync();

            if (payment == null)
            {
                return;
            }

            await DeleteAsync(payment);
        }
    }
}
