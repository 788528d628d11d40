/*
 * Declares storage and lookup for ProductCategory. Single categories are found by id, Guid, system
 * name or name. Lists come flat, paged, for orders, per contract, or as sub-categories of a given
 * category.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Services.Products;

/// <summary>
/// Product category service interface
/// </summary>
public interface IProductCategoryService
{
    Task InsertAsync(ProductCategory entity);

    Task UpdateAsync(ProductCategory entity);

    Task DeleteAsync(ProductCategory entity);

    Task<ProductCategory> GetEntityByIdAsync(int id);

    Task<ProductCategory> GetProductCategoryByGidAsync(Guid productCategoryGid);

    Task<ProductCategory> GetProductCategoryBySystemNameAsync(string systemName);

    Task<ProductCategory> GetProductCategoryByNameAsync(string productCategoryName);

    /// <summary>
    /// searchText defaults to empty and onlyFinishedProduct to false. Paging defaults to index 0
    /// and size int.MaxValue.
    /// </summary>
    Task<IPagedList<ProductCategory>> GetPagedListAsync(string searchText = "", 
        bool onlyFinishedProduct = false, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

    Task<IList<ProductCategory>> GetListAsync(bool showHidden = false);

    Task<IList<ProductCategory>> GetListForOrderAsync();

    Task<IList<ProductCategory>> GetListByContractIdAsync(int contractId);

    /// <summary>
    /// inculdeSelf defaults to true.
    /// </summary>
    Task<IList<ProductCategory>> GetSubCategoryListAsync(int categoryId, bool inculdeSelf = true);
}
