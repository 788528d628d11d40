using Ellevik.Core.Caching;
using Ellevik.Core.Domain.CloudFiles;
using Ellevik.Data;

namespace Ellevik.Services.CloudFiles;

/// <summary>
/// CloudFileCategory service
/// </summary>
public class CloudFileCategoryService : ICloudFileCategoryService
{
    #region Fields

    private readonly IRepository<CloudFileCategory> _cloudFileCategoryRepository;

    #endregion

    #region Ctor

    public CloudFileCategoryService(IRepository<CloudFileCategory> cloudFileCategoryRepository)
    {
        _cloudFileCategoryRepository = cloudFileCategoryRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Insert a cloudfile category
    /// </summary>
    /// <param name="cloudFileCategory">CloudFileCategory</param>
    public virtual async Task InsertCloudFileCategoryAsync(CloudFileCategory cloudFileCategory)
    {
        await _cloudFileCategoryRepository.InsertAsync(cloudFileCategory);
    }

    /// <summary>
    /// Updates a cloudfile category
    /// </summary>
    /// <param name="cloudFileCategory">CloudFileCategory</param>
    public virtual async Task UpdateCloudFileCategoryAsync(CloudFileCategory cloudFileCategory)
    {
        await _cloudFileCategoryRepository.UpdateAsync(cloudFileCategory);
    }

    /// <summary>
    /// Delete a cloudfile category
    /// </summary>
    /// <param name="cloudFileCategory">CloudFileCategory</param>
    public virtual async Task DeleteCloudFileCategoryAsync(CloudFileCategory cloudFileCategory)
    {
        await _cloudFileCategoryRepository.DeleteAsync(cloudFileCategory);
    }

    /// <summary>
    /// Gets a cloudfile category by ID 
    /// </summary>
    /// <param name="cloudFileCategoryId">CloudFileCategory identifier</param>
    public virtual async Task<CloudFileCategory> GetCloudFileCategoryByIdAsync(int cloudFileCategoryId)
    {
        // The cache key factory returns default, so no cache key is built for this lookup.
        return await _cloudFileCategoryRepository.GetByIdAsync(cloudFileCategoryId, cache => default);
    }

    /// <summary>
    /// Gets a cloud file category by GUID
    /// </summary>
    /// <param name="cloudFileCategoryGuid">CloudFileCategory GUID</param>
    public virtual async Task<CloudFileCategory> GetCloudFileCategoryByGuidAsync(Guid cloudFileCategoryGuid)
    {
        // As with the ID lookup, the key factory yields default rather than a cache key.
        return await _cloudFileCategoryRepository.GetByGuidAsync(cloudFileCategoryGuid, cache => default, false);
    }

    /// <summary>
    /// Gets a cloud file category by name
    /// </summary>
    /// <param name="storeId">Store identifier; 0 to search all stores</param>
    /// <param name="cloudFileCategoryName">CloudFileCategory name</param>
    public virtual async Task<CloudFileCategory> GetCloudFileCategoryByNameAsync(int storeId, string cloudFileCategoryName)
    {
        // A null, empty or whitespace name returns null without querying the database.
        if (string.IsNullOrWhiteSpace(cloudFileCategoryName))
            return null;

        // FirstOrDefaultAsync returns the first match when more than one non-deleted row matches,
        // such as the same name in two stores with storeId 0.
        return await _cloudFileCategoryRepository.Table.FirstOrDefaultAsync(nc =>
            (storeId == 0 || nc.StoreId == storeId) &&
            !nc.Deleted &&
            nc.CloudFileCategoryName == cloudFileCategoryName);
    }

    /// <summary>
    /// Get list of CloudFileCategories
    /// </summary>
    /// <param name="searchText">Search text</param>
    /// <param name="overridePublished">Not used</param>
    /// <returns>List of CloudFileCategories</returns>
    public virtual async Task<IList<CloudFileCategory>> GetListAsync(string searchText = null, bool? overridePublished = null)
    {
        // Deleted categories are always excluded from this list.
        var query = _cloudFileCategoryRepository.Table.Where(nc => !nc.Deleted);

        // A blank search text applies no filter. Otherwise Contains is a substring match on the
        // category name.
        if (!string.IsNullOrWhiteSpace(searchText))
            query = query.Where(cf => cf.CloudFileCategoryName.Contains(searchText));

        // Only DisplayOrder is sorted, so categories with equal DisplayOrder come back in no
        // defined order.
        query = query.OrderBy(cf => cf.DisplayOrder);

        return await query.ToListAsync();
    }

    #endregion
}
