/*
 * Declares the async builder of a contract discount model from a contract GID string, a
 * ContractDiscountModel and a ContractDiscount entity.
 */
using Ellevik.Api.Models.Contracts;
using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Api.Factories;

public interface IContractDiscountFactory
{
    /// <summary>
    /// 准备合同信息
    /// </summary>
    /// <param name="contractGid"></param>
    /// <returns></returns>
    Task<ContractDiscountModel> PrepareContractDiscountModelAsync(string contractGid, ContractDiscountModel model,
        ContractDiscount contractCharge);
}
