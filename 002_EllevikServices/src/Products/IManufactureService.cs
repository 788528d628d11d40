using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Services.Products;

/// <summary>
/// Manufacture service interface
/// </summary>
public interface IManufactureService
{
    /// <summary>
    /// Inserts a manufacture
    /// </summary>
    /// <param name="entity">manufacture</param>
    Task InsertAsync(Manufacture entity);

    /// <summary>
    /// Updates the manufacture
    /// </summary>
    /// <param name="entity">Manufacture</param>
    Task UpdateAsync(Manufacture entity);

    /// <summary>
    /// Delete manufacture
    /// </summary>
    /// <param name="entity">Manufacture</param>
    Task DeleteAsync(Manufacture entity);

    /// <summary>
    /// Gets a manufacture
    /// </summary>
    /// <param name="id">Manufacture identifier</param>
    /// <returns>manufacture</returns>
    Task<Manufacture> GetEntityByIdAsync(int id);

    /// <summary>
    /// Gets a manufacture collection
    /// </summary>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="showHidden"> A value indicating whether to show hidden records</param>
    /// <returns>Manufacture collection</returns>
    Task<IPagedList<Manufacture>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue,
        bool showHidden = false);

    /// <summary>
    /// Gets a manufacture  collection
    /// </summary>
    /// <param name="productCategoryId">Product category identifier</param>
    /// <returns>Manufacture collection</returns>
    Task<IList<Manufacture>> GetListAsync(int productCategoryId);

    /// <summary>
    /// Array overload of GetListAsync for several product categories in one call; the int and int[]
    /// overloads differ only by parameter type.
    /// </summary>
    Task<IList<Manufacture>> GetListAsync(int[] productCategoryIds);
}
