/*
 * Declares storage for ProductCategoryAttributeValue entries. Entries are listed per product
 * category attribute id and can be deleted in bulk by that same id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Services.Products;

public interface IProductCategoryAttributeValueService
{
    Task InsertAsync(ProductCategoryAttributeValue entity);

    Task UpdateAsync(ProductCategoryAttributeValue entity);

    Task UpdateAsync(IList<ProductCategoryAttributeValue> entities);

    Task DeleteAsync(ProductCategoryAttributeValue entity);

    Task<ProductCategoryAttributeValue> GetEntityByIdAsync(int id);

    Task<IList<ProductCategoryAttributeValue>> GetListAsync(int productCategoryAttributeId);

    /// <summary>
    /// Takes the owning attribute id rather than an entity or list of entities.
    /// </summary>
    Task DeleteByProductAttributeId(int productCategoryAttributeId);
}
