/*
 * Builds the view models for cloud file categories: the edit form, a nested tree for listing, and
 * the cascader options and selected path used to pick a parent. Categories form a tree through
 * ParentCloudFileCategoryId, where 0 marks a root, so both recursive helpers start at 0 and walk
 * down. Cascader option values and selected paths both use the category Gid formatted with "N" (32
 * hex digits, no hyphens), so a selected path lines up with the options. The edit form combines
 * the language list, the parent options for the chosen language and the current parent's path.
 */
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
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

public class CloudFileCategoryModelFactory : ICloudFileCategoryModelFactory
{
    #region Field

    private readonly IStoreContext _storeContext;
    private readonly ICloudFileCategoryService _cloudFileCategoryService;
    private readonly ILanguageService _languageService;
    private readonly IStoreModelFactory _storeModelFactory;

    #endregion

    #region Ctor

    public CloudFileCategoryModelFactory(IStoreContext storeContext, ICloudFileCategoryService cloudFileCategoryService
        , ILanguageService languageService
        , IStoreModelFactory storeModelFactory)
    {
        this._storeContext             = storeContext;
        this._cloudFileCategoryService = cloudFileCategoryService;
        _languageService                 =  languageService;
        _storeModelFactory = storeModelFactory;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 获得云文件分类模型
    /// </summary>
    /// <param name="model">云文件分类模型</param>
    /// <param name="cloudFileCategory">云文件分类</param>
    /// <param name="lang">语言</param>
    /// <returns>云文件分类模型</returns>
    public virtual async Task<CloudFileCategoryModel> PrepareCloudFileCategoryModelAsync(CloudFileCategoryModel model,
        CloudFileCategory cloudFileCategory, string lang = "")
    {
        // The language decides which parents are offered: an existing category keeps its own
        // language, and a new one uses the language looked up from the lang code.
        int languageId;
        if (cloudFileCategory != null)
        {
            // For an existing category the passed-in model is replaced by a fresh mapping, so only
            // a new category relies on the caller's model.
            model      = cloudFileCategory.ToModel<CloudFileCategoryModel>();
            languageId = cloudFileCategory.LanguageId;
        }
        else
        {
            var currentLanguage = await _languageService.GetLanguageByCodeAsync(lang);
            languageId       = currentLanguage.Id;
            model.Published =  true;
        }

        model.LanguageList = await _storeModelFactory.PrepareLanguageListAsync(languageId);
        // The selected language is the first entry the language list marked as selected for
        // languageId, or null if none is marked.
        model.SelectLanguage = model.LanguageList.FirstOrDefault(l => l.Selected);
        
        // The parent options are limited to this language and start with the "[无]" entry, whose
        // value "0" matches a root parent.
        model.ParentCloudFileCategoryList  = await PrepareCloudFileCategoryCascaderListAsync(languageId, true);
        // For a new category the parent id is null, so the selected path is null. A root category
        // has parent id 0 and gets ["0"], which selects "[无]".
        model.SelectParentCloudFileCategory =
            await PrepareSelectedCloudFileCategoryCascader(cloudFileCategory?.ParentCloudFileCategoryId);

        return model;
    }
    
    /// <summary>
    /// 获得云文件分类树列表模型
    /// </summary>
    /// <param name="cloudFileCategoryList">云文件分类列表</param>
    /// <returns>云文件分类树列表模型</returns>
    public virtual async Task<IEnumerable<CloudFileCategoryTreeListModel>> PrepareCloudFileCategoryTreeListModelAsync(
        IList<CloudFileCategory> cloudFileCategoryList)
    {
        // Recursion starts at parent id 0, so only categories reachable from a root appear. A
        // category whose parent is not in the list is left out.
        return await RecursionCloudFileCategoryTreeListModel(cloudFileCategoryList.ToList(), 0);
    }

    /// <summary>
    /// 获得云文件分类列表模型
    /// </summary>
    /// <param name="languageId">语言编号</param>
    /// <param name="insertNonSelect">是否插入无项</param>
    /// <returns>云文件分类列表模型</returns>
    public virtual async Task<IEnumerable<CascaderListModel>> PrepareCloudFileCategoryCascaderListAsync(int languageId,
        bool insertNonSelect = false)
    {
        // The categories are read through the service without filtering by this store id.
        var storeId = (await _storeContext.GetCurrentStoreAsync()).Id;
        var cloudFileCategoryList = await _cloudFileCategoryService.GetListAsync();

        // A languageId of 0 keeps categories of every language. Otherwise a child whose parent has
        // another language is filtered away with that parent, so it is never reached.
        var result = await RecursionCloudFileCategoryCascaderListModel(
            cloudFileCategoryList.Where(c => languageId == 0 || c.LanguageId == languageId).ToList(), 0);
        if (insertNonSelect)
        {
            // The recursion returns null when there is no root category, so a list is created here
            // before "[无]" can be inserted.
            result ??= new List<CascaderListModel>();
            result.Insert(0, new CascaderListModel { Label = "[无]", Value = "0" });
        }
        
        return result;
    }
    /// <summary>
    /// 获得已选择的云文件分类级联选择器
    /// </summary>
    /// <param name="selectedCloudFileCategoryId">已选择云文件分类编号</param>
    /// <returns>已选择的云文件分类级联选择器</returns>
    public virtual async Task<string[]> PrepareSelectedCloudFileCategoryCascader(int? selectedCloudFileCategoryId)
    {
        // A null id means nothing is selected. An id of 0 is the root marker and maps to the "[无]"
        // option value.
        if (selectedCloudFileCategoryId == null)
            return null;

        if (selectedCloudFileCategoryId == 0)
            return new[] {"0"};
        
        var storeId = (await _storeContext.GetCurrentStoreAsync()).Id;
        var selectedGuidList = new List<string>();

        var pc = await _cloudFileCategoryService.GetCloudFileCategoryByIdAsync(selectedCloudFileCategoryId.Value);
        if (pc == null)
            return null;

        // The path is built from the selected category upward, and each ancestor is inserted at
        // the front, so the array reads root to leaf. Example: C (Id 7, parent 3) → B (Id 3,
        // parent 1) → A (Id 1, parent 0) gives [A, B, C] as Gid strings.
        selectedGuidList.Add(pc.Gid.ToString("N"));
        var cloudFileCategories = (await _cloudFileCategoryService.GetListAsync()).ToList();

        while (true)
        {
            if (pc.ParentCloudFileCategoryId == 0)
                break;

            pc = cloudFileCategories.Find(category => category.Id == pc.ParentCloudFileCategoryId);

            // A parent id that matches no category ends the walk early, and the path returned
            // starts at the last category found.
            if (pc == null)
                break;
            selectedGuidList.Insert(0, pc.Gid.ToString("N"));
        }

        return selectedGuidList.ToArray();
    }
    #endregion

    #region Helper

    /// <summary>
    /// 递归云文件分类树列表模型
    /// </summary>
    /// <param name="cloudFileCategories">云文件分类列表</param>
    /// <param name="parentCloudFileCategoryId">父云文件分类编号</param>
    /// <returns>递归云文件分类树列表模型</returns>
    private async Task<IEnumerable<CloudFileCategoryTreeListModel>> RecursionCloudFileCategoryTreeListModel(
        List<CloudFileCategory> cloudFileCategories, int parentCloudFileCategoryId)
    {
        // Each level scans the whole list for the children of parentCloudFileCategoryId, and the
        // same full list is passed down for each child.
        var nodeCloudFileCategoryList =
            cloudFileCategories.FindAll(pc => pc.ParentCloudFileCategoryId == parentCloudFileCategoryId);
        // A node without children gets null rather than an empty list as its Children.
        if (!nodeCloudFileCategoryList.Any())
            return null;
        return await nodeCloudFileCategoryList.SelectAwait(async nc =>
        {
            var cloudFileCategoryTreeModel = new CloudFileCategoryTreeListModel();
            cloudFileCategoryTreeModel.CloudFileCategoryGuid = nc.Gid.ToString("N");
            cloudFileCategoryTreeModel.CloudFileCategoryName = nc.CloudFileCategoryName;
            // The language name is looked up separately for each node by its LanguageId.
            cloudFileCategoryTreeModel.LanguageName = (await _languageService.GetLanguageByIdAsync(nc.LanguageId)).LanguageName;
            cloudFileCategoryTreeModel.Children = await RecursionCloudFileCategoryTreeListModel(cloudFileCategories, nc.Id);
            return cloudFileCategoryTreeModel;
        }).ToListAsync();
    }

    /// <summary>
    /// 递归云文件级联分类树列表模型
    /// </summary>
    /// <param name="cloudFileCategories">云文件分类列表</param>
    /// <param name="parentCloudFileCategoryId">父云文件分类编号</param>
    /// <returns>递归云文件分类树列表模型</returns>
    private async Task<IList<CascaderListModel>> RecursionCloudFileCategoryCascaderListModel(
        List<CloudFileCategory> cloudFileCategories, int parentCloudFileCategoryId)
    {
        var nodeCloudFileCategoryList =
            cloudFileCategories.FindAll(pc => pc.ParentCloudFileCategoryId == parentCloudFileCategoryId);
        // As in the tree helper, a leaf gets null Children, and an empty input gives a null
        // result.
        if (!nodeCloudFileCategoryList.Any())
            return null;
        return await nodeCloudFileCategoryList.SelectAwait(async nc =>
        {
            var cascaderModel = new CascaderListModel
            {
                Label    = nc.CloudFileCategoryName,
                Value    = nc.Gid.ToString("N"),
                Children = await RecursionCloudFileCategoryCascaderListModel(cloudFileCategories, nc.Id)
            };
            return cascaderModel;
        }).ToListAsync();
    }

    #endregion
}
