using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Caching;
using Ellevik.Data;

namespace Ellevik.Services.Products;

/// <summary>
/// ManufactureService
/// </summary>
public class ManufactureService : IManufactureService
{
    #region Fields
    /// <summary>
    /// Each manufacture has one ProductCategoryId. All list methods skip rows flagged Deleted and
    /// share the same order.
    /// </summary>
    private readonly IRepository<Manufacture> _manufactureRepository;
    #endregion

    #region Ctor
    public ManufactureService(IRepository<Manufacture> manufactureRepository)
    {
        _manufactureRepository = manufactureRepository;
    }
    #endregion

    #region Methods
    
    #region CURD
    /// <summary>
    /// Inserts
    /// </summary>
    /// <param name="entity">entity</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public async Task InsertAsync(Manufacture entity)
    {
        await _manufactureRepository.InsertAsync(entity);
    }
    /// <summary>
    /// Updates
    /// </summary>
    /// <param name="entity">entity</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public async Task UpdateAsync(Manufacture entity)
    {
        await _manufactureRepository.UpdateAsync(entity);
    }
    /// <summary>
    /// Deletes
    /// </summary>
    /// <param name="entity">entity</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public async Task DeleteAsync(Manufacture entity)
    {
        await _manufactureRepository.DeleteAsync(entity);
    }
    /// <summary>
    /// Gets a entit by identifier
    /// </summary>
    /// <param name="id">Identifier</param>
    /// <returns>Entity</returns>
    public async Task<Manufacture> GetEntityByIdAsync(int id) =>
        await _manufactureRepository.GetByIdAsync(id, cache => default);
    /// <summary>
    /// Gets a paged list
    /// </summary>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="showHidden">showHidden</param>
    /// <returns>entities</returns>
    public async Task<IPagedList<Manufacture>> GetPagedListAsync(int pageIndex = 0,
        int pageSize = int.MaxValue, bool showHidden = false)
    {
        var query = _manufactureRepository.Table;
        
        // Rows flagged Deleted stay in the table but never appear in these lists.
        query = query.Where(m => !m.Deleted);

        // Ties in DisplayOrder are broken by Id. This keeps the order fixed between calls, so page
        // boundaries do not shift.
        query = query.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id);

        // The default pageSize of int.MaxValue returns all manufactures in one page.
        return await query.ToPagedListAsync(pageIndex, pageSize);
    }
    /// <summary>
    /// Gets a list
    /// </summary>
    /// <param name="productCategoryId">productCategoryId</param>
    /// <returns>entities</returns>
    public async Task<IList<Manufacture>> GetListAsync(int productCategoryId) =>
        await _manufactureRepository.Table.Where(c => c.ProductCategoryId == productCategoryId).Where(m => !m.Deleted)
            .OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();
    /// <summary>
    /// Gets a list
    /// </summary>
    /// <param name="productCategoryIds">productCategoryIds</param>
    /// <returns>entities</returns>
    public async Task<IList<Manufacture>> GetListAsync(int[] productCategoryIds) =>
        await _manufactureRepository.Table.Where(m => !m.Deleted)
            .Where(m => productCategoryIds.Contains(m.ProductCategoryId))
            .OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();
    
    #endregion
    #endregion
}
