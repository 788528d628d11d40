/*
 * Stores and queries news categories through one repository. Insert, update, delete and lookup by
 * id pass straight to the repository. The list query builds its filter step by step and always
 * leaves out rows flagged Deleted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Data;

namespace Ellevik.Services.NewsCenter;

public class NewsCategoryService : INewsCategoryService {
    private readonly IRepository<NewsCategory> _newsCategoryRepository;

    #region Ctor

    public NewsCategoryService(IRepository<NewsCategory> newsCategoryRepository) {
        _newsCategoryRepository = newsCategoryRepository;
    }

    #endregion

    public virtual async Task InsertAsync(NewsCategory newsCategory) {
        await _newsCategoryRepository.InsertAsync(newsCategory);
    }

    public virtual async Task UpdateAsync(NewsCategory newsCategory) {
        await _newsCategoryRepository.UpdateAsync(newsCategory);
    }

    public virtual async Task DeleteAsync(NewsCategory newsCategory) {
        await _newsCategoryRepository.DeleteAsync(newsCategory);
    }

    public virtual async Task<NewsCategory> GetEntityByIdAsync(int newsCategoryId) {
        return await _newsCategoryRepository.GetByIdAsync(newsCategoryId, cache => default);
    }

    public virtual async Task<IList<NewsCategory>> GetListAsync(string searchText = "", bool? overridePublished = null) {
        // Deleted rows are excluded whatever the other arguments are, so the published filter and
        // the search only narrow the remaining set.
        var query = _newsCategoryRepository.Table.Where(nc => !nc.Deleted);
        // A null overridePublished returns published and unpublished categories alike; true or
        // false keeps only the matching ones.
        if (overridePublished != null) {
            query = query.Where(nc => nc.Published == overridePublished.Value);
        }

        // Null or empty search text skips the name filter. Otherwise it keeps categories whose
        // name contains the text anywhere, and the result is ordered by DisplayOrder.
        if (!string.IsNullOrEmpty(searchText)) {
            query = query.Where(nc => nc.NewsCategoryName.Contains(searchText));
        }

        query = query.OrderBy(nc => nc.DisplayOrder);
        return await query.ToListAsync();
    }
}
