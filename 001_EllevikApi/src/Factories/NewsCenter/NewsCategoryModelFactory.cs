/*
 * Turns news category entities into models for an edit form, a tree table, cascader pickers and
 * table headers, and saves posted category models back. Categories form a tree through
 * ParentNewsCategoryId, where 0 marks a root. Two private recursive helpers walk one flat list
 * downward from parent 0. The cascader helper feeds both PrepareNewsCategoryCascaderListAsync and
 * the parent picker of the edit model. PrepareSelectedNewsCategoryCascader walks upward instead,
 * building the id path from the root to a chosen category so a cascader can show the current
 * choice. Saving writes the entity first, then its localized names, then its search engine slug.
 */
using System.Linq.Expressions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Framework;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.NewsCenter;
using Ellevik.Core;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Services.Localization;
using Ellevik.Services.NewsCenter;
using Ellevik.Services.Seo;

using Ellevik.Api.Factories.Localization;

namespace Ellevik.Api.Factories.NewsCenter;

public class NewsCategoryModelFactory : INewsCategoryModelFactory
{

    #region Fields
    private readonly INewsCategoryService _newsCategoryService;
    private readonly ILocalizedEntityService _localizedEntityService;
    private readonly ILocalizationService _localizationService;
    private readonly IUrlRecordService _urlRecordService;
    private readonly ILocalizedModelFactory _localizedModelFactory;
    #endregion

    #region Ctor

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="storeContext"></param>
    /// <param name="newsCategoryService"></param>
    /// <param name="localizedEntityService"></param>
    /// <param name="localizationService"></param>
    /// <param name="urlRecordService"></param>
    /// <param name="localizedModelFactory"></param>
    public NewsCategoryModelFactory(IStoreContext storeContext,
        INewsCategoryService newsCategoryService, ILocalizedEntityService localizedEntityService,
        ILocalizationService localizationService, IUrlRecordService urlRecordService,
        ILocalizedModelFactory localizedModelFactory)
    {
        _newsCategoryService = newsCategoryService;
        _localizedEntityService = localizedEntityService;
        _localizationService = localizationService;
        _urlRecordService = urlRecordService;
        _localizedModelFactory = localizedModelFactory;
    }
    #endregion

    #region Methods

    /// <summary>
    /// 准备NewsCategoryModel
    /// </summary>
    /// <param name="model"></param>
    /// <param name="newsCategory"></param>
    /// <returns></returns>
    public virtual async Task<NewsCategoryModel> PrepareNewsCategoryModelAsync(NewsCategoryModel model,
        NewsCategory newsCategory)
    {
        // This stays null for a new category, so PrepareLocalizedModelsAsync is then passed null
        // and no stored names are loaded into the locales.
        Func<NewsCategoryLocalizedModel, int, Task> localizedModelConfiguration = null;

        // A new category starts published and gets a generated short name as its SeName.
        if (newsCategory == null)
        {
            model.Published = true;
            model.SeName = CommonHelper.GenerateShortNameByGuid();
        }
        else
        {

            //define localized model configuration action
            localizedModelConfiguration = async (locale, languageId) =>
            {
                // The callback runs once for each language entry and copies the stored localized
                // name for that language into the locale model.
                locale.NewsCategoryName = await _localizationService.GetLocalizedAsync(newsCategory,
                        entity => entity.NewsCategoryName, languageId, false, false);
            };

            // In the edit case the incoming model is discarded and rebuilt from the entity.
            model = newsCategory.ToModel<NewsCategoryModel>();
            model.SeName = await _urlRecordService.GetSeNameAsync(newsCategory, 0, true, false);
        }



        model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);

        // Passing true puts a root option with value "0" at the head of the parent list. The next
        // call preselects nothing for a new category (null gives an empty array) and selects that
        // root option for a top-level category (0 gives ["0"]).
        model.ParentNewsCategoryList = await this.PrepareNewsCategoryCascaderListAsync(true);
        model.SelectParentNewsCategory = await this.PrepareSelectedNewsCategoryCascader(newsCategory?.ParentNewsCategoryId);

        return model;
    }

    /// <summary>
    /// 准备NewsCategoryTreeListModels
    /// </summary>
    /// <param name="newsCategoryList"></param>
    /// <returns></returns>
    public virtual async Task<IEnumerable<NewsCategoryTreeListModel>> PrepareNewsCategoryTreeListModelAsync(
        IList<NewsCategory> newsCategoryList)
    {

        // The list is copied because the recursive helper uses List.FindAll. The walk starts at
        // the roots, which have parent 0.
        var newsCategories = newsCategoryList.ToList();
        return await this.RecursionNewsCategoryTreeListModel(newsCategories, 0);
    }


    /// <summary>
    /// 准备NewsCategoryListPreModel
    /// </summary>
    /// <param name="preModel"></param>
    /// <returns></returns>
    public virtual async Task<NewsCategoryListPreModel> PrepareNewsCategoryListPreModelAsync(NewsCategoryListPreModel preModel)
    {
        List<TableOptionsModel> tableOptions = new();
        // Header text comes from localized resources. The published column uses field type
        // "boole".
        tableOptions.Add(new TableOptionsModel { Field = "newsCategoryName", Header = await _localizationService.GetResourceAsync("newscenter.newscategory.fields.newscategoryname"), FieldType = "text" });

        tableOptions.Add(new TableOptionsModel { Field = "published", Header = await _localizationService.GetResourceAsync("common.published"), FieldType = "boole" });
        preModel.HeaderData = tableOptions;
        return preModel;
    }

    /// <summary>
    /// NewsCategoryCascaderList
    /// </summary>
    /// <returns></returns>
    /// <param name="insertNonSelect">插入无选择项</param>
    public virtual async Task<IEnumerable<CascaderListModel>> PrepareNewsCategoryCascaderListAsync(
        bool insertNonSelect = false)
    {
        
        // This uses the same top-down walk as the tree model, but the rows carry only a label, a
        // value and children.
        var newsIategories = await this._newsCategoryService.GetListAsync();
        var items = await this.RecursionNewsCategoryCascaderListModel(newsIategories.ToList(), 0);
        if (insertNonSelect)
        {
            // The recursion returns null when no root category exists, so a list is created before
            // the insert. With no categories and insertNonSelect true, the result is just the root
            // option; with false, the result is null.
            items ??= new List<CascaderListModel>();
            items.Insert(0, new CascaderListModel { Label = await _localizationService.GetResourceAsync("common.rootCategory"), Value = "0" });
        }
        return items;
    }

    /// <summary>
    /// 新增或更新NewsCategoryModel
    /// </summary>
    /// <param name="model"></param>
    /// <param name="method"></param>
    /// <returns></returns>
    public virtual async Task<NewsCategoryModel> PostNewsCategoryModelAsync(NewsCategoryModel model,
        SubmitMethod method = SubmitMethod.Create)
    {
        // The cascader posts the whole path, and its last entry is the direct parent. For example,
        // ["3","7"] gives parent 7. An empty path gives "0", and text that fails to parse also
        // leaves 0, so both make the category a root.
        var parentIdString = model.SelectParentNewsCategory.Length > 0 ? model.SelectParentNewsCategory[^1] : "0";
        int.TryParse(parentIdString, out int parentNewsCategoryId);

        NewsCategory newsCategory;

        if (method == SubmitMethod.Create)
        {
            newsCategory = model.ToEntity<NewsCategory>();
            newsCategory.ParentNewsCategoryId = parentNewsCategoryId;
            await _newsCategoryService.InsertAsync(newsCategory);
        }
        else
        {
            // The previous parent is read before ToEntity overwrites the loaded entity, so it can
            // be restored by the check below.
            newsCategory = await _newsCategoryService.GetEntityByIdAsync(model.Id);
            var previousParentId = newsCategory?.ParentNewsCategoryId ?? 0;
            newsCategory = model.ToEntity(newsCategory);
            // A category cannot be placed under itself or one of its descendants; the previous
            // parent is kept in that case.
            newsCategory.ParentNewsCategoryId = await CommonHelper.IsSelfOrDescendantAsync(model.Id, parentNewsCategoryId,
                    async id => (await _newsCategoryService.GetEntityByIdAsync(id))?.ParentNewsCategoryId ?? 0)
                ? previousParentId
                : parentNewsCategoryId;
            await _newsCategoryService.UpdateAsync(newsCategory);
        }

        // Localized names are saved once the entity has been inserted or updated.
        await UpdateLocalesAsync(newsCategory, model);

        //search engine name
        if (string.IsNullOrEmpty(model.SeName))
        {
            model.SeName = CommonHelper.GenerateShortNameByGuid();
        }

        model.SeName = await _urlRecordService.ValidateSeNameAsync(newsCategory, model.SeName,
            newsCategory.NewsCategoryName, true);
        await _urlRecordService.SaveSlugAsync(newsCategory, model.SeName);

        // Copying the Id back lets the caller see the id of a newly created category.
        model.Id = newsCategory.Id;
        return model;
    }


    /// <summary>
    /// 准备添加回显数据
    /// </summary>
    /// <param name="selectedNewsCategoryId"></param>
    /// <returns></returns>
    public virtual async Task<string[]> PrepareSelectedNewsCategoryCascader(int? selectedNewsCategoryId)
    {
        // There are four outcomes. Null gives an empty array, 0 gives ["0"] (the root option), an
        // unknown id gives null, and anything else gives the root-first path. For example,
        // category 7 with parent 3, whose parent is 0, yields ["3","7"].
        if (!selectedNewsCategoryId.HasValue)
            return Array.Empty<string>();

        if (selectedNewsCategoryId == 0)
            return new[] { "0" };

        var selectedIds = new List<string>();

        var newsCategory = await this._newsCategoryService.GetEntityByIdAsync(selectedNewsCategoryId.Value);
        if (newsCategory == null)
            return null;

        selectedIds.Add(newsCategory.Id.ToString());

        // All categories are loaded once, so the ancestor lookups below run in memory.
        var newsCategories = await (await this._newsCategoryService.GetListAsync()).ToListAsync();


        // Each ancestor is inserted at the front. If a parent id is missing from the list, the
        // loop stops and leaves a partial path.
        while (newsCategory.ParentNewsCategoryId != 0)
        {
            newsCategory = newsCategories.Find(pc => pc.Id == newsCategory.ParentNewsCategoryId);
            if (newsCategory == null)
                break;

            selectedIds.Insert(0, newsCategory.Id.ToString());
        }

        return selectedIds.ToArray();
    }

    #endregion

    #region Utilities

    /// <summary>
    /// 更新多语言数据
    /// </summary>
    /// <param name="newsCategory">新闻类别</param>
    /// <param name="model"></param>
    /// <returns></returns>
    protected virtual async Task UpdateLocalesAsync(NewsCategory newsCategory, NewsCategoryModel model)
    {
        // One SaveLocalizedValueAsync call is made for each locale entry, each one storing that
        // language's NewsCategoryName.
        foreach (var localized in model.Locales)
        {
            await _localizedEntityService.SaveLocalizedValueAsync(newsCategory,
                x => x.NewsCategoryName,
                localized.NewsCategoryName,
                localized.LanguageId);
        }
    }


    /// <summary>
    /// Leaves get Children null, not an empty list, and the top call returns null when nothing has
    /// parent 0. Each call rescans the whole list. Categories whose parent chain never reaches 0
    /// are left out. For example, A(1, parent 0) and B(2, parent 1) give
    /// [A{Children:[B{Children:null}]}].
    /// </summary>
    private async Task<IEnumerable<NewsCategoryTreeListModel>> RecursionNewsCategoryTreeListModel(
        List<NewsCategory> newsCategories, int parentNewsCategoryId)
    {
        var list = newsCategories.FindAll(pc => pc.ParentNewsCategoryId == parentNewsCategoryId);

        if (list.Count == 0)
            return null;

        return await list.ToAsyncEnumerable().SelectAwait(async newsCategory => new NewsCategoryTreeListModel
        {
            Id = newsCategory.Id.ToString(),
            NewsCategoryName = await _localizationService.GetLocalizedAsync(newsCategory,
                x => x.NewsCategoryName, null, true, true),
            Published = newsCategory.Published,
            Children = await RecursionNewsCategoryTreeListModel(newsCategories, newsCategory.Id)
        }).ToListAsync();

    }


    /// <summary>
    /// This follows the same walk and null rules as the tree helper, but builds cascader rows whose
    /// Value is the id as a string.
    /// </summary>
    private async Task<IList<CascaderListModel>> RecursionNewsCategoryCascaderListModel(
        List<NewsCategory> newsCategories, int parentNewsCategoryId)
    {
        var list = newsCategories.FindAll(pc => pc.ParentNewsCategoryId == parentNewsCategoryId);

        if (list.Count == 0)
            return null;

        return await list.ToAsyncEnumerable().SelectAwait(async newsCategory => new CascaderListModel
        {
            Label = await _localizationService.GetLocalizedAsync(newsCategory,
                x => x.NewsCategoryName, null, true, true),
            Value = newsCategory.Id.ToString(),
            Children = await RecursionNewsCategoryCascaderListModel(newsCategories, newsCategory.Id)
        }).ToListAsync();

    }
    #endregion
}
