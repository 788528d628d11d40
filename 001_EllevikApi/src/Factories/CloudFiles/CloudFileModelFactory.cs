/*
 * Builds the view models for cloud files: the edit form, the filtered list and the filter form.
 * The category choices and the selected category path come from the category model factory, so
 * they use the same Gid values as the cascader options. The list looks up each file's category
 * name one file at a time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Factories.Stores;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.CloudFiles;
using Ellevik.Core;
using Ellevik.Core.Domain.CloudFiles;
using Ellevik.Services.CloudFiles;
using Ellevik.Services.Localization;

namespace Ellevik.Api.Factories.CloudFiles;

public class CloudFileModelFactory : ICloudFileModelFactory
{
    #region Field

    private readonly ICloudFileService _cloudFileService;
    private readonly ICloudFileCategoryService _cloudFileCategoryService;
    private readonly ILanguageService _languageService;
    private readonly IStoreContext _storeContext;
    private readonly ICloudFileCategoryModelFactory _cloudFileCategoryModelFactory;
    private readonly IStoreModelFactory _storeModelFactory;

    #endregion

    #region Ctor

    public CloudFileModelFactory(IStoreContext storeContext
        , ICloudFileService cloudFileService
        , ICloudFileCategoryService cloudFileCategoryService
        , ILanguageService languageService
        , IStoreModelFactory storeModelFactory
        , ICloudFileCategoryModelFactory cloudFileCategoryModelFactory)
    {
        this._storeContext               = storeContext;
        this._cloudFileService = cloudFileService;
        this._cloudFileCategoryService   = cloudFileCategoryService;
        this._languageService           = languageService;
        this._storeModelFactory = storeModelFactory;
        this._cloudFileCategoryModelFactory = cloudFileCategoryModelFactory;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 获得云文件模型
    /// </summary>
    /// <param name="model">云文件模型</param>
    /// <param name="cloudFile">云文件</param>
    /// <param name="lang">语言Code</param>
    /// <returns>云文件模型</returns>
    public virtual async Task<CloudFileModel> PrepareCloudFileModelAsync(CloudFileModel model, CloudFile cloudFile,
        string lang = "")
    {
        // For a new file the caller's model must not be null.
        if (cloudFile != null)
        {
            // An existing file is mapped into a fresh model, and the caller's model is discarded.
            model = cloudFile.ToModel<CloudFileModel>();
        }
        else
        {
            var currentLanguage = await _languageService.GetLanguageByCodeAsync(lang);
            var languageId = currentLanguage?.Id;
            
            model.Published =  true;
        }

        // Categories of all languages are offered (languageId 0), and there is no "[无]" entry, so
        // there is no root choice here.
        model.CloudFileCategoryList = await _cloudFileCategoryModelFactory.PrepareCloudFileCategoryCascaderListAsync(0);

        // For a new file the category id is null, so no path is selected.
        model.SelectCloudFileCategory =
            await _cloudFileCategoryModelFactory.PrepareSelectedCloudFileCategoryCascader(cloudFile?.CloudFileCategoryId);

        return model;
    }

    /// <summary>
    /// 获得云文件分页列表模型
    /// </summary>
    /// <param name="filterModel">过滤模型</param>
    /// <returns>云文件分页列表模型</returns>
    public virtual async Task<CloudFilePagedListModel> PrepareCloudFilePagedListModelAsync(CloudFileFilterModel filterModel)
    {
        var store = await _storeContext.GetCurrentStoreAsync();
        
        // The filter carries a category Gid string. If it matches no category the lookup result is
        // null, and the id falls back to 0.
        var cloudFileCategoryId = (await _cloudFileCategoryService.GetCloudFileCategoryByGuidAsync(
            filterModel.CloudFileCategoryGuid.ToGuid()))?.Id ?? 0;

        // The service is asked for page index 0 with a page size of int.MaxValue, with the store
        // id, category id and search text as filters.
        var cloudFileList = await _cloudFileService.GetAllCloudFileAsync(store.Id, cloudFileCategoryId,
            filterModel.SearchText, 0, int.MaxValue, null, false, false);

        var model = new CloudFilePagedListModel
        {
            CloudFileList = await cloudFileList.SelectAwait(async cloudFile =>
            {
                // Each row is a tuple of the file Gid in "N" format, title, category name, OnTop,
                // Published and the modified time. That time is converted from UTC to the server's
                // local time and then to a string.
                return (cloudFile.Gid.ToString("N"), cloudFile.Title, 
                    (await _cloudFileCategoryService.GetCloudFileCategoryByIdAsync(cloudFile.CloudFileCategoryId))
                    .CloudFileCategoryName, cloudFile.OnTop, cloudFile.Published, cloudFile.ModifiedUtc.ToLocalTime().ToString());
            }).ToListAsync()
        };

        model.LoadPagedList(cloudFileList);
        return model;
    }

    /// <summary>
    /// 获得云文件过滤器模型
    /// </summary>
    /// <param name="filterModel">云文件过滤器模型</param>
    /// <returns>云文件过滤器模型</returns>
    public virtual async Task<CloudFileFilterModel> PrepareCloudFileFilterModelAsync(
        CloudFileFilterModel filterModel)
    {
        // Both lists are built with 0 as the language id, and the category cascader spans all
        // languages.
        filterModel.LanguageList = await _storeModelFactory.PrepareLanguageListAsync(0);
        filterModel.CloudFileCategoryList = await _cloudFileCategoryModelFactory.PrepareCloudFileCategoryCascaderListAsync(0);
        return filterModel;
    }
    #endregion
}
