using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Finance;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finance;

using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Finance
{
    /// <summary>
    /// 现金账 model factory
    /// </summary>
    public partial interface ICurrentAccountModelFactory
    {
        /// <summary>
        /// 准备 现金账 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="currentAccount">现金账</param>
        /// <returns></returns>
        Task<CurrentAccountModel> PrepareCurrentAccountModelAsync(CurrentAccountModel model, CurrentAccount currentAccount);

        /// <summary>
        /// 准备 现金账 预载入 模型
        /// </summary>
        /// <param name="currentAccountListPreModel">预载入</param>
        /// <returns></returns>
        Task<CurrentAccountListPreModel> PrepareCurrentAccountListPreModelAsync(CurrentAccountListPreModel currentAccountListPreModel);

        /// <summary>
        /// 准备 现金账 分页列表 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="currentAccountPagedList">现金账分页列表</param>
        /// <returns></returns>
        Task<CurrentAccountPagedListModel> PrepareCurrentAccountPagedListModelAsync(CurrentAccountPagedListModel model, IPagedList<CurrentAccount> currentAccountPagedList);

        /// <summary>
        /// 提交 现金账 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="method">提交方法</param>
        /// <returns></returns>
        Task<bool> PostCurrentAccountModelAsync(CurrentAccountModel model, SubmitMethod method = SubmitMethod.Create);


        /// <summary>
        /// 准备 合同回款 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="currentAccount">现金账</param>
        /// <returns></returns>
        Task<ContractIncomeModel> PrepareContractIncomeModelAsync(ContractIncomeModel model, CurrentAccount currentAccount);

        /// <summary>
        /// 准备 合同回款 预载入 模型
        /// </summary>
        /// <param name="preModel">预载入</param>
        /// <param name="status">状态[1进行中 2已结束]</param>
        /// <returns></returns>
        Task<ContractIncomeListPreModel> PrepareContractIncomeListPreModelAsync(ContractIncomeListPreModel preModel, int status = 0);

        /// <summary>
        /// 准备 合同回款 分页列表 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="currentAccountPagedList">现金账分页列表</param>
        /// <returns></returns>
        Task<ContractIncomePagedListModel> PrepareContractIncomePagedListModelAsync(ContractIncomePagedListModel model, IPagedList<CurrentAccount> currentAccountPagedList);
    }
}
