/*
 * Declares the async builder of a contract charge model from a contract GID string, a
 * ContractChargeModel and a ContractCharge entity.
 */
using Ellevik.Api.Models.Contracts;
using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Api.Factories;

public interface IContractChargeFactory
{
    /// <summary>
    /// 准备合同信息
    /// </summary>
    /// <param name="contractGid"></param>
    /// <returns></returns>
    Task<ContractChargeModel> PrepareContractChargeModelAsync(string contractGid, ContractChargeModel model,
        ContractCharge contractCharge);
}
