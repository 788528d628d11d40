using Ellevik.Api.Framework;
using Ellevik.Api.Models.Contracts;
using Ellevik.Core.Domain.Contracts;
using System.Threading.Tasks;
using System.Collections.Generic;
using Ellevik.Core;

namespace Ellevik.Api.Factories.Contracts
{
    /// <summary>
    /// Represents the contract interface of contract model factory
    /// </summary>
    public partial interface IContractModelFactory
    {
        /// <summary>
        /// Prepare contract model
        /// </summary>
        /// <param name="model">Contract model</param>
        /// <param name="contract">Contract</param>
        /// <returns>Contract model</returns>
        Task<ContractModel> PrepareContractModelAsync(ContractModel model, Contract contract);

        /// <summary>
        /// Prepare contract paged list model
        /// </summary>
        /// <param name="model">Contract model</param>
        /// <param name="contractPagedList">Contract paged list</param>
        /// <returns>Contract paged list model</returns>
        Task<ContractPagedListModel> PrepareContractPagedListModelAsync(ContractPagedListModel model, IPagedList<Contract> contractPagedList);

        /// <summary>
        /// Prepare contract list pre model
        /// </summary>
        /// <param name="preModel">contract pre model</param>
        /// <returns>Contract pre model</returns>
        Task<ContractListPreModel> PrepareContractListPreModelAsync(ContractListPreModel preModel);

        /// <summary>
        /// Prepare contract detail model
        /// </summary>
        /// <param name="model">Contract detail model</param>
        /// <param name="contract">Contract</param>
        /// <returns>Contract detail model</returns>
        Task<ContractDetailModel> PrepareContractDetailModelAsync(ContractDetailModel model, Contract contract);

        /// <summary>
        /// SubmitMethod.Create is the default. A caller updating an existing contract must pass the
        /// method explicitly, or the submit goes through as Create. The contract model is returned,
        /// not a ResultModel.
        /// </summary>
        Task<ContractModel> PostContractModelAsync(ContractModel model, SubmitMethod method = SubmitMethod.Create);

        /// <summary>
        /// Prepare contract order model list
        /// </summary>
        /// <param name="contract">Contract</param>
        /// <returns>Contract order model list</returns>
        Task<IList<ContractOrderModel>> PrepareContractOrderModelListAsync(Contract contract);
    }
}
