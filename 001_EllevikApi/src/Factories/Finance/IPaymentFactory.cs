using Ellevik.Api.Models.Finance;
using Ellevik.Core.Domain.Finance;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Finance
{
    /// <summary>
    /// 回款 和 订单的 fk 工厂 接口
    /// </summary>
    public partial interface IPaymentFactory
    {
        /// <summary>
        /// 准备 回款 模型
        /// </summary>
        /// <param name="contractGid">合同Gid</param>
        /// <param name="model">模型</param>
        /// <param name="payment">回款实体类</param>
        /// <returns></returns>
        Task<PaymentModel> PreparePaymentModelAsync(string contractGid, PaymentModel model, Payment payment);

        /// <summary>
        /// 计算 合同收款额(元)
        /// </summary>
        /// <param name="contractId">合同Id</param>
        /// <returns></returns>
        Task CalculateTotalReceivedAmountAsync(int contractId);
    }
}
