/*
 * Declares storage and lookup for ProductCategoryAttribute. Attributes are found by id, Guid or
 * key, and listed per product category with an optional nullable overrideListDisplay filter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Services.Products;

public interface IProductCategoryAttributeService
{
    Task InsertAsync(ProductCategoryAttribute entity);

    /// <summary>
    /// Builds the attribute from a name and a category id and returns an int, unlike the entity
    /// overload.
    /// </summary>
    Task<int> InsertAsync(string productAttributeName, int productCategoryId);

    Task UpdateAsync(ProductCategoryAttribute entity);

    Task UpdateAsync(IList<ProductCategoryAttribute> entities);

    /// <summary>
    /// This overload takes an attribute id, name and category id and returns a bool rather than a
    /// bare Task.
    /// </summary>
    Task<bool> UpdateAsync(int productAttributeId, string productAttributeName, int productCategoryId);

    Task DeleteAsync(ProductCategoryAttribute entity);

    Task<ProductCategoryAttribute> GetEntityByIdAsync(int id);

    Task<ProductCategoryAttribute> GetProductCategoryAttributeByGuidAsync(Guid gid);

    Task<ProductCategoryAttribute> GetProductCategoryAttributeByKeyAsync(string key);

    /// <summary>
    /// overrideListDisplay is nullable and null by default. Paging defaults to index 0 and size
    /// int.MaxValue.
    /// </summary>
    Task<IPagedList<ProductCategoryAttribute>> GetPagedListAsync(int productCategoryId,
        bool? overrideListDisplay = null,
        int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

    Task<IList<ProductCategoryAttribute>> GetListByProductCategoryIdAsync(int productCategoryId);

    /// <summary>
    /// Has the same optional overrideListDisplay filter as the paged query but returns a plain
    /// list.
    /// </summary>
    Task<IList<ProductCategoryAttribute>> GetListAsync(int productCategoryId, bool? overrideListDisplay = null);
}
