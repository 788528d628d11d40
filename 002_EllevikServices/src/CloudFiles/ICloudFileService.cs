using Ellevik.Core.Caching;
using Ellevik.Core.Domain.CloudFiles;
using Ellevik.Core;
using Ellevik.Data;

namespace Ellevik.Services.CloudFiles;

/// <summary>
/// CloudFile service
/// </summary>
public partial interface ICloudFileService
{
    /// <summary>
    /// Insert a cloudfile
    /// </summary>
    /// <param name="cloudFile">CloudFile</param>
    Task InsertCloudFileAsync(CloudFile cloudFile);

    /// <summary>
    /// Updates a cloudfile
    /// </summary>
    /// <param name="cloudFile">CloudFile</param>
    Task UpdateCloudFileAsync(CloudFile cloudFile);

    /// <summary>
    /// Delete a cloudfile
    /// </summary>
    /// <param name="cloudFile">CloudFile</param>
    Task DeleteCloudFileAsync(CloudFile cloudFile);

    /// <summary>
    /// Gets a cloudfile by ID
    /// </summary>
    /// <param name="cloudFileId">CloudFile identifier</param>
    Task<CloudFile> GetCloudFileByIdAsync(int cloudFileId);

    /// <summary>
    /// Gets a cloud file by GUID
    /// </summary>
    /// <param name="cloudFileGuid">CloudFile GUID</param>
    Task<CloudFile> GetCloudFileByGuidAsync(Guid cloudFileGuid);

    /// <summary>
    /// Gets a cloud file by title
    /// </summary>
    /// <param name="title">CloudFile title</param>
    /// <param name="cloudFileCategoryId">CloudFileCategory identifier</param>
    /// <param name="storeId">Store ID</param>
    Task<CloudFile> GetCloudFileByTitleAsync(string title, int cloudFileCategoryId = 0, int storeId = 0);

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
    Task<IPagedList<CloudFile>> GetAllCloudFileAsync(int storeId = 0, int cloudFileCategoryId = 0, string title = null, int pageIndex = 0, int pageSize = int.MaxValue, bool? overridePublished = null, bool getOnlyTotalCount = false, bool includeDeleted = false);
}
