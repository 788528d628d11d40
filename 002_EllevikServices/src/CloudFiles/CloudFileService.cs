using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.CloudFiles;
using Ellevik.Data;

namespace Ellevik.Services.CloudFiles;

/// <summary>
/// CloudFile service
/// </summary>
public class CloudFileService : ICloudFileService
{
    #region Fields

    private readonly IRepository<CloudFile> _cloudFileRepository;

    #endregion

    #region Ctor

    public CloudFileService(IRepository<CloudFile> cloudFileRepository)
    {
        _cloudFileRepository = cloudFileRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Insert a cloudfile
    /// </summary>
    /// <param name="cloudFile">CloudFile</param>
    public virtual async Task InsertCloudFileAsync(CloudFile cloudFile)
    {
        await _cloudFileRepository.InsertAsync(cloudFile);
    }

    /// <summary>
    /// Updates a cloudfile
    /// </summary>
    /// <param name="cloudFile">CloudFile</param>
    public virtual async Task UpdateCloudFileAsync(CloudFile cloudFile)
    {
        await _cloudFileRepository.UpdateAsync(cloudFile);
    }

    /// <summary>
    /// Delete a cloudfile 
    /// </summary>
    /// <param name="cloudFile">CloudFile</param>
    public virtual async Task DeleteCloudFileAsync(CloudFile cloudFile)
    {
        await _cloudFileRepository.DeleteAsync(cloudFile);
    }

    /// <summary>
    /// Gets a cloudfile by ID 
    /// </summary>
    /// <param name="cloudFileId">CloudFile identifier</param>
    public virtual async Task<CloudFile> GetCloudFileByIdAsync(int cloudFileId)
    {
        // The cache key factory returns default, so no cache key is built for this lookup.
        return await _cloudFileRepository.GetByIdAsync(cloudFileId, cache => default);
    }

    /// <summary>
    /// Gets a cloud file by GUID
    /// </summary>
    /// <param name="cloudFileGuid">CloudFile GUID</param>
    public virtual async Task<CloudFile> GetCloudFileByGuidAsync(Guid cloudFileGuid)
    {
        return await _cloudFileRepository.GetByGuidAsync(cloudFileGuid, cache => default, false);
    }

    /// <summary>
    /// Gets a cloud file by title
    /// </summary>
    /// <param name="title">CloudFile title</param>
    /// <param name="cloudFileCategoryId">CloudFileCategory identifier</param>
    /// <param name="storeId">Store ID</param>
    public virtual async Task<CloudFile> GetCloudFileByTitleAsync(string title, int cloudFileCategoryId = 0, int storeId = 0)
    {
        // A null, empty or whitespace title returns null without querying the database.
        if (string.IsNullOrWhiteSpace(title))
            return null;

        // A category or store id of 0 disables that filter, while the title must match exactly.
        // Deleted rows are not filtered here. When several rows match, the result is whichever
        // comes first, since no order is given.
        return await _cloudFileRepository.Table.FirstOrDefaultAsync(cf => (cloudFileCategoryId == 0 || cf.CloudFileCategoryId == cloudFileCategoryId) &&
                                                                          (storeId == 0 || cf.StoreId == storeId) &&
                                                                          cf.Title == title);
    }

    /// <summary>
    /// Gets all cloud files
    /// </summary>
    /// <param name="storeId">Store identifier; 0 if you want to get all records</param>
    /// <param name="cloudFileCategoryId">CloudFileCategory identifier</param>
    /// <param name="title">CloudFile title</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="overridePublished">
    /// null - load all cloud files
    /// true - load only "Published" cloud files
    /// false - load only "Unpublished" cloud files
    /// </param>
    /// <param name="getOnlyTotalCount">Whether to get only the total number of records without actually loading data</param>
    /// <param name="includeDeleted">Whether to include deleted records</param>
    /// <returns>CloudFiles</returns>
    public virtual async Task<IPagedList<CloudFile>> GetAllCloudFileAsync(int storeId = 0,
        int cloudFileCategoryId = 0, string title = null, int pageIndex = 0, int pageSize = int.MaxValue,
        bool? overridePublished = null, bool getOnlyTotalCount = false, bool includeDeleted = false)
    {
        // The query built here only filters and sorts. GetAllPagedAsync applies paging, the
        // count-only mode and deleted-record handling.
        var cloudFiles = await _cloudFileRepository.GetAllPagedAsync(query =>
        {
            // Store and category filters apply only to positive ids, so 0 or a negative value
            // returns all.
            if (storeId > 0)
                query = query.Where(cf => cf.StoreId == storeId);

            //CloudFileCategory filtering
            if (cloudFileCategoryId > 0)
                query = query.Where(cf => cf.CloudFileCategoryId == cloudFileCategoryId);

            //Published
            if (overridePublished.HasValue)
                query = query.Where(cf => cf.Published == overridePublished.Value);
            // A blank title adds no filter. Otherwise this is a substring match, unlike the exact
            // match in GetCloudFileByTitleAsync.
            if (!string.IsNullOrWhiteSpace(title))
                query = query.Where(cf => cf.Title.Contains(title));
            // Id descending breaks ties within each OnTop value, so the order is total and
            // consecutive pages never overlap or skip rows.
            query = query.OrderByDescending(cf => cf.OnTop).ThenByDescending(cf => cf.Id);

            return query;
        }, pageIndex, pageSize, getOnlyTotalCount, includeDeleted);

        return cloudFiles;
    }

    #endregion
}
