/*
 * Builds view models shared by the front-site factories: a localized menu tree for a module
 * purpose, and picture item models for any entity's picture mappings. The menu path loads all
 * matching modules once. It then groups them recursively by ParentModuleId, starting at 0, and
 * localizes each module name in the site working language. The picture path turns each mapping of
 * an entity into a large URL, a thumbnail URL, and the picture's alt and title attributes.
 * ProductModelFactory uses this path for product detail pictures.
 */
using System.Linq.Expressions;
using Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Models.Account;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Media;
using Ellevik.Services.Account;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;

namespace Ellevik.Api.Areas.Site.Factories;

public class CommonFactory : ICommonFactory
{
    #region Fields

    private readonly IWorkContext _workContext;
    private readonly IPictureService _pictureService;
    private readonly IPictureMappingService _pictureMappingService;
    private readonly IModuleService _moduleService;
    private readonly ILocalizationService _localizationService;

    #endregion Fields

    #region Ctor

    public CommonFactory(IStoreContext storeContext,
        IWorkContext workContext,
        IPictureService pictureService,
        IPictureMappingService pictureMappingService,
        IModuleService moduleService,
        ILocalizationService localizationService)
    {
        _workContext = workContext;
        _pictureService = pictureService;
        _pictureMappingService = pictureMappingService;
        _moduleService = moduleService;
        _localizationService = localizationService;
    }

    #endregion Ctor

    #region Methods

    /// <summary>
    /// 获取菜单模型
    /// </summary>
    /// <param name="modulePurpose"></param>
    /// <returns></returns>
    public virtual async Task<IList<UserMenuModel>> PrepareMenuModelAsync(ModulePurpose modulePurpose)
    {
        var language = await _workContext.GetSiteWorkingLanguageAsync();
        // All matching modules are loaded into one list so RecursionUserMenuModel can filter it in
        // memory at every level instead of querying per node.
        var modules = await _moduleService.GetPagedListAsync(modulePurpose, 1, null, 0, int.MaxValue, true);
        // Recursion starts at parent id 0, so top-level menu entries are the modules whose
        // ParentModuleId is 0.
        return await RecursionUserMenuModel(modules.ToList(), 0, language.Id);
    }

    /// <summary>
    /// 获取图片模型列表
    /// </summary>
    /// <param name="entity"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public virtual async Task<IList<PictureItemModel>> PreparePictureItemModelAsync<T>(T entity) where T : BaseEntity
    {
        var pictureMappings = await _pictureMappingService.GetListAsync(entity);
        // An entity with no mappings gets an empty list rather than null.
        if (pictureMappings.Count == 0) return new List<PictureItemModel>();
        // SelectAwait awaits PictureMappingItemAsync for each mapping in turn, so results keep the
        // mapping order.
        return await pictureMappings.SelectAwait(PictureMappingItemAsync<T>).ToListAsync();
    }

    #endregion Methods

    #region Utilities

    /// <summary>
    /// 递归查找子菜单
    /// </summary>
    /// <param name="modules"></param>
    /// <param name="parentModuleId"></param>
    /// <returns></returns>
    async Task<IList<UserMenuModel>> RecursionUserMenuModel(List<Module> modules, int parentModuleId, int languageId)
    {
        // Each level rescans the whole list, and a module whose ParentModuleId never matches a
        // module reached from 0 is left out of the tree.
        var allMenu = modules.FindAll(m => m.ParentModuleId == parentModuleId);
        // Returning null instead of an empty list means leaf entries get Children = null, and the
        // top-level call returns null when no module has parent 0.
        if (allMenu.Count == 0) return null;
        var userMenuList = new List<UserMenuModel>();
        foreach (var module in allMenu)
        {
            userMenuList.Add(new UserMenuModel
            {
                Title = await _localizationService.GetLocalizedAsync(module, m => m.ModuleName, languageId, true),
                Link = module.TargetUrl,
                MenuIcon = module.IconName,
                Children = await RecursionUserMenuModel(modules, module.Id, languageId),
            });
        }

        return userMenuList;
    }

    /// <summary>
    /// The mapped picture must exist, since its alt and title attributes are read directly; two
    /// URLs of the same picture are requested, at sizes 1200 and 200.
    /// </summary>
    private async ValueTask<PictureItemModel> PictureMappingItemAsync<T>(PictureMapping pictureMapping) where T : BaseEntity
    {
        var picture = await _pictureService.GetPictureByIdAsync(pictureMapping.PictureId);
        var pictureItemModel = new PictureItemModel()
        {
            PictureUrl = await _pictureService.GetPictureUrlAsync(pictureMapping.PictureId, 1200, true),
            ThumbnailPictureUrl = await _pictureService.GetPictureUrlAsync(pictureMapping.PictureId, 200, true),
            AltAttribute = picture.AltAttribute,
            TitleAttribute = picture.TitleAttribute,
        };
        return pictureItemModel;
    }

    #endregion Utilities
}
