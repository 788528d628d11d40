/*
 * Declares the contract for the payment service: single-record insert, update and delete, a batch
 * update, lookup by id, and list queries by contract, customer or user info, each with an
 * onlyPerforming switch. It also declares two calls that keep a receivable-freight payment in step
 * with a logistics record, keyed by contract and logistics id.
 */
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data;
using Ellevik.Services.Auth;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Finance {
	public partial interface IPaymentService
	{
		Task InsertAsync(Payment entity);

		Task UpdateAsync(Payment entity);

		/// <summary>
		/// Batch overload of UpdateAsync that takes the whole list of payments in one call.
		/// </summary>
		Task UpdateAsync(IList<Payment> entities);

		Task DeleteAsync(Payment entity);

		Task<Payment> GetEntityByIdAsync(int id);

		/// <summary>
		/// 查询财务支出列表
		/// </summary>
		/// <param name="contractId">合同ID</param>
		/// <param name="onlyPerforming">是否是正在执行的合同</param>
		/// <param name="userinfoId">用户信息ID</param>
		Task<IList<Payment>> GetListAsync(int contractId = 0, bool onlyPerforming = false, int userinfoId = 0);

		/// <summary>
		/// Unlike GetListAsync, the customer and contract ids here are required arguments.
		/// </summary>
		Task<IList<Payment>> GetListByCustomerIdAsync(int customerId, bool onlyPerforming = false);

		Task<IList<Payment>> GetListByContractIdAsync(int contractId, bool onlyPerforming = false);

		/// <summary>
		/// 插入应收运费会实时更新（有就更新无则插入）
		/// </summary>
		/// <param name="contractId">合同Id</param>
		/// <param name="logisticsId">物流Id</param>
		/// <param name="receivableFreight">应收运费</param>
		Task InsertOrUpdateReceivableFreightAsync(int contractId, int logisticsId, decimal receivableFreight);

		/// <summary>
		/// 删除应收运费会实时更新
		/// </summary>
		/// <param name="logisticsId">物流Id</param>
		Task DeleteReceivableFreightAsync(int logisticsId);
	}
}
