/*
 * Wraps the ProductionProduct repository: single and batch inserts, updates and deletes go
 * straight through, and the reads select one or several productions' rows ordered by ascending Id.
 * The paged read builds its filtered, ordered query first and hands it to the repository's paging
 * helper.
 */
using Ellevik.Core;
using Ellevik.Core.Domain.PM;
using Ellevik.Data;

namespace Ellevik.Services.PM;

/// <summary>
/// Production product service
/// </summary>
public class ProductionProductService : IProductionProductService
{
    #region Fields

    private readonly IRepository<ProductionProduct> _productionProductRepository;

    #endregion
    #region Ctor

    public ProductionProductService(IRepository<ProductionProduct> productionProductRepository)
    {
        _productionProductRepository = productionProductRepository;
    }

    #endregion

    #region Methods

    public virtual async Task InsertAsync(ProductionProduct entity)
        => await _productionProductRepository.InsertAsync(entity);

    public virtual async Task InsertAsync(IList<ProductionProduct> entities)
        => await _productionProductRepository.InsertAsync(entities);

    public virtual async Task UpdateAsync(ProductionProduct entity)
        => await _productionProductRepository.UpdateAsync(entity);

    public virtual async Task UpdateAsync(IList<ProductionProduct> entities)
        => await _productionProductRepository.UpdateAsync(entities);

    public virtual async Task DeleteAsync(ProductionProduct entity)
        => await _productionProductRepository.DeleteAsync(entity);

    public virtual async Task DeleteAsync(IList<ProductionProduct> entities)
        => await _productionProductRepository.DeleteAsync(entities);

    public virtual async Task<ProductionProduct> GetEntityByIdAsync(int id)
        => await _productionProductRepository.GetByIdAsync(id, cache => default);

    /// <summary>
    /// If no row has this ProductionId, the result is an empty list, not null.
    /// </summary>
    public virtual async Task<IList<ProductionProduct>> GetListAsync(int productionId)
        => await _productionProductRepository.Table
            .Where(pp => pp.ProductionId == productionId)
            .OrderBy(pp => pp.Id)
            .ToListAsync();

    /// <summary>
    /// With the default pageSize of int.MaxValue, page 0 holds every matching row.
    /// </summary>
    public virtual async Task<IPagedList<ProductionProduct>> GetPagedListAsync(
        int productionId, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
    {
        var query = _productionProductRepository.Table.Where(pp => pp.ProductionId == productionId);

        // Ordering by Id fixes the row order, so consecutive pages neither overlap nor skip rows.
        query = query.OrderBy(r => r.Id);

        // The lambda ignores the query it is given and returns the prepared one, so the filter and
        // order above decide what gets paged.
        var paging = await _productionProductRepository.GetAllPagedAsync(_ => query, pageIndex, pageSize, false, true);

        return paging;
    }

    /// <summary>
    /// Matches any ProductionId in the array; an empty array gives an empty list.
    /// </summary>
    public virtual async Task<IList<ProductionProduct>> GetListAsync(int[] productionIds)
        => await _productionProductRepository.Table
            .Where(pd => productionIds.Contains(pd.ProductionId))
            .OrderBy(c => c.Id).ToListAsync();
    #endregion
}
