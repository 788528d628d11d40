using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Finance;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Finance
{
    /// <summary>
    /// 财务管理-合同II model factory
    /// </summary>
    public partial interface IFinanceContractFactory
    {
        /// <summary>
        /// 准备 合同余额 预载入 模型
        /// </summary>
        /// <param name="preModel">预载入</param>
        /// <returns></returns>
        Task<ContractBalanceListPreModel> PrepareContractBalanceListPreModelAsync(ContractBalanceListPreModel preModel);

        /// <summary>
        /// 准备 合同余额 分页列表 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="contractPagedList">合同分页列表</param>
        /// <returns></returns>
        Task<ContractBalancePagedListModel> PrepareContractBalancePagedListModelAsync(ContractBalancePagedListModel model, IPagedList<Contract> contractPagedList);

        /// <summary>
        /// 准备 合同余额 详情 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="contract">合同</param>
        /// <returns></returns>
        Task<ContractBalanceDetailModel> PrepareContractBalanceDetailModelAsync(ContractBalanceDetailModel model, Contract contract);

        /// <summary>
        /// 准备 合同结算 预载入 模型
        /// </summary>
        /// <param name="preModel">预载入</param>
        /// <returns></returns>
        Task<ContractSettlementListPreModel> PrepareContractSettlementListPreModelAsync(ContractSettlementListPreModel preModel);
        /// <summary>
        /// 准备 合同结算 分页列表 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="contractPagedList">合同分页列表</param>
        /// <returns></returns>
        Task<ContractSettlementPagedListModel> PrepareContractSettlementPagedListModelAsync(ContractSettlementPagedListModel model, IPagedList<Contract> contractPagedList);
    }
}
