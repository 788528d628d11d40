using Ellevik.Core.Caching;
using Ellevik.Core.Domain.CloudFiles;
using Ellevik.Data;

namespace Ellevik.Services.CloudFiles;

/// <summary>
/// CloudFileCategory service
/// </summary>
public partial interface ICloudFileCategoryService
{
    /// <summary>
    /// Insert a cloudfile category
    /// </summary>
    /// <param name="cloudFileCategory">CloudFileCategory</param>
    Task InsertCloudFileCategoryAsync(CloudFileCategory cloudFileCategory);

    /// <summary>
    /// Updates a cloudfile category
    /// </summary>
    /// <param name="cloudFileCategory">CloudFileCategory</param>
    Task UpdateCloudFileCategoryAsync(CloudFileCategory cloudFileCategory);

    /// <summary>
    /// Delete a cloudfile category
    /// </summary>
    /// <param name="cloudFileCategory">CloudFileCategory</param>
    Task DeleteCloudFileCategoryAsync(CloudFileCategory cloudFileCategory);

    /// <summary>
    /// Gets a cloudfile category by ID
    /// </summary>
    /// <param name="cloudFileCategoryId">CloudFileCategory identifier</param>
    Task<CloudFileCategory> GetCloudFileCategoryByIdAsync(int cloudFileCategoryId);

    /// <summary>
    /// Gets a cloud file category by GUID
    /// </summary>
    /// <param name="cloudFileCategoryGuid">CloudFileCategory GUID</param>
    Task<CloudFileCategory> GetCloudFileCategoryByGuidAsync(Guid cloudFileCategoryGuid);

    /// <summary>
    /// Gets a cloud file category by name
    /// </summary>
    /// <param name="storeId">Store identifier; 0 to search all stores</param>
    /// <param name="cloudFileCategoryName">CloudFileCategory name</param>
    Task<CloudFileCategory> GetCloudFileCategoryByNameAsync(int storeId, string cloudFileCategoryName);

    /// <summary>
    /// Get list of CloudFileCategories
    /// </summary>
    /// <param name="searchText">Search text</param>
    /// <param name="overridePublished">Not used</param>
    /// <returns>List of CloudFileCategories</returns>
    Task<IList<CloudFileCategory>> GetListAsync(string searchText = null, bool? overridePublished = null);
}
