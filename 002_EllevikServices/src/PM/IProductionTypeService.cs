/*
 * Declares create, update, delete and id lookup for ProductionType, plus a list filtered by order
 * category id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.PM;

namespace Ellevik.Services.PM;

public interface IProductionTypeService
{
    Task InsertAsync(ProductionType entity);

    Task UpdateAsync(ProductionType entity);

    Task DeleteAsync(ProductionType entity);

    Task<ProductionType> GetEntityByIdAsync(int id);

    Task<IList<ProductionType>> GetListAsync(int orderCategoryId);
}
