using Ellevik.Core.Caching;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.NewsCenter;

public partial interface INewsCategoryService
{
    Task InsertAsync(NewsCategory newsCategory);

    Task UpdateAsync(NewsCategory newsCategory);

    Task DeleteAsync(NewsCategory newsCategory);

    Task<NewsCategory> GetEntityByIdAsync(int newsCategoryId);

    /// <summary>
    /// Soft-deleted categories are always left out. A null overridePublished returns published and
    /// unpublished categories alike.
    /// </summary>
    Task<IList<NewsCategory>> GetListAsync(string searchText = "", bool? overridePublished = null);
}
