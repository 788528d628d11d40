/*
 * Stores, changes, removes and fetches the shipping rows of contracts, passing each call straight
 * to the repository. The paged query is the only method with logic of its own: it filters rows by
 * contract Id and orders them by Id.
 */
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data;

namespace Ellevik.Services.Contracts;

/// <summary>
/// 合同运输方式服务
/// </summary>
public partial class ContractShippingService : IContractShippingService
{
    #region Fields

    private readonly IRepository<ContractShipping> _contractShippingRepository;

    #endregion

    #region Ctor

    public ContractShippingService(IRepository<ContractShipping> contractShippingRepository)
    {
        _contractShippingRepository = contractShippingRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 插入
    /// </summary>
    public virtual async Task InsertAsync(ContractShipping entity)
    {
        await _contractShippingRepository.InsertAsync(entity);
    }

    /// <summary>
    /// 更新
    /// </summary>
    public virtual async Task UpdateAsync(ContractShipping entity)
    {
        await _contractShippingRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// 删除
    /// </summary>
    public virtual async Task DeleteAsync(ContractShipping entity)
    {
        await _contractShippingRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// 获取
    /// </summary>
    public virtual async Task<ContractShipping> GetEntityByIdAsync(int id)
    {
        // The delegate passed as the second argument returns default.
        return await _contractShippingRepository.GetByIdAsync(id, cache => default);
    }

    /// <summary>
    /// 获取合同运输方式分页列表（表无删除标记，showHidden 不参与筛选）
    /// </summary>
    public virtual async Task<IPagedList<ContractShipping>> GetPagedListAsync(int contractId, int pageIndex = 0,
        int pageSize = int.MaxValue, bool showHidden = false)
    {
        // Ordering by Id gives stable pages. The default page size of int.MaxValue returns every
        // row for the contract on page 0. A contract with no rows gives an empty page.
        return await _contractShippingRepository.Table
            .Where(cs => cs.ContractId == contractId)
            .OrderBy(cs => cs.Id)
            .ToPagedListAsync(pageIndex, pageSize);
    }

    #endregion
}
