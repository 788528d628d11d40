/*
 * Serves create, read, update, delete and tree-list endpoints for cloud file categories under
 * api/cloudFiles/CloudFileCategory, and addresses each category by its Guid in the route. Reads
 * and writes go through the category service. The model factory turns entities into response
 * models for single reads and for the tree list. Only the last entry of the parent selection array
 * is used, and a parent Guid that finds no category gives parent id 0. Create stamps the current
 * store, a new Gid and a language found by code, and update stops a category from becoming its own
 * ancestor.
 */
using Ellevik.Api.Factories.CloudFiles;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.CloudFiles;
using Ellevik.Core;
using Ellevik.Services.CloudFiles;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.CloudFiles
{
    /// <summary>
    /// 云文件分类接口控制器
    /// </summary>
    [Route("api/cloudFiles/[controller]")]
    public class CloudFileCategoryController : BaseAuthorizeController
    {
        /// <summary>
        /// Injected collaborators, set once in the constructor and only read afterwards.
        /// </summary>
        private readonly ICloudFileCategoryService _cloudFileCategoryService;
        private readonly ICloudFileCategoryModelFactory _cloudFileCategoryModelFactory;
        private readonly ILanguageService _languageService;

        public CloudFileCategoryController(ICloudFileCategoryService cloudFileCategoryService,
            ICloudFileCategoryModelFactory cloudFileCategoryModelFactory,
            ILanguageService languageService)
        {
            _cloudFileCategoryService = cloudFileCategoryService;
            _cloudFileCategoryModelFactory = cloudFileCategoryModelFactory;
            _languageService = languageService;
        }

        /// <summary>
        /// 获取指定云文件分类
        /// </summary>
        /// <param name="guid">云文件分类guid</param>
        /// <param name="lang">语言代码，默认为zh</param>
        /// <returns></returns>
        [HttpGet("{guid}")]
        public async Task<IActionResult> Get(string guid, string lang = "zh")
        {
            var cloudFileCategory = await _cloudFileCategoryService.GetCloudFileCategoryByGuidAsync(guid.ToGuid());
            // The route value "create", in any letter case, gets through even though no category
            // matches it, so the factory receives a null entity and builds from the new empty
            // model alone; any other Guid that finds nothing ends in a NotFound error.
            if (cloudFileCategory is null && !guid.ToLower().Equals("create"))
            {
                return Error(ResponseCode.NotFound, "该云文件分类信息不存在或已删除");
            }
            // lang defaults to zh and goes to the factory together with the entity.
            var model = await _cloudFileCategoryModelFactory.PrepareCloudFileCategoryModelAsync(new CloudFileCategoryModel(), cloudFileCategory, lang);
            return Json(model);
        }

        /// <summary>
        /// 新增云文件分类
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        public virtual async Task<IActionResult> Post([FromBody] CloudFileCategoryModel model)
        {
            // A name is required. The failure uses the NotFound code.
            if (string.IsNullOrWhiteSpace(model.CloudFileCategoryName))
            {
                return Error(ResponseCode.NotFound, "云文件分类名称不能为空");
            }
            // Only the last element of the selection array names the parent, for example [A, B, C]
            // selects C; an empty array gives an empty string to look up.
            var selectParentCloudFileCategory = model.SelectParentCloudFileCategory.Length == 0 ? "" : model.SelectParentCloudFileCategory[model.SelectParentCloudFileCategory.Length - 1];
            // Mapping builds a fresh entity; store, Gid, language, parent and display order are
            // then set here by the server rather than taken from the body.
            var cloudFileCategory = model.ToEntity<Core.Domain.CloudFiles.CloudFileCategory>();
            cloudFileCategory.StoreId = CurrentStore.Id;
            cloudFileCategory.Gid = Guid.NewGuid();
            // The language is resolved from the code in SelectLanguage before anything is saved,
            // so an unknown code returns an error and nothing is inserted.
            var language = await _languageService.GetLanguageByCodeAsync(model.SelectLanguage.Value);
            if (language == null)
            {
                return Error(ResponseCode.NotFound, "该语言不存在");
            }
            cloudFileCategory.LanguageId = language.Id;
            var parentCloudFileCategory = await _cloudFileCategoryService.GetCloudFileCategoryByGuidAsync(selectParentCloudFileCategory.ToGuid());
            // A parent Guid that finds no category stores 0 as the parent id instead of failing
            // the request.
            cloudFileCategory.ParentCloudFileCategoryId = parentCloudFileCategory?.Id ?? 0;
            // Every new category gets the same display order, 20.
            cloudFileCategory.DisplayOrder = 20;
            await _cloudFileCategoryService.InsertCloudFileCategoryAsync(cloudFileCategory);
            return Success();
        }

        /// <summary>
        /// 修改云文件分类
        /// </summary>
        /// <param name="guid">云文件分类guid</param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{guid}")]
        public virtual async Task<IActionResult> Put(string guid, [FromBody] CloudFileCategoryModel model)
        {
            var cloudFileCategory = await _cloudFileCategoryService.GetCloudFileCategoryByGuidAsync(guid.ToGuid());
            if (cloudFileCategory is null)
            {
                return Error(ResponseCode.NotFound, "该云文件分类信息不存在或已删除");
            }
            // The current parent is kept before mapping, because ToEntity writes the body onto
            // this same entity and the parent is then replaced by the new selection; the kept
            // value is what the cycle check falls back to.
            var storedParentId = cloudFileCategory.ParentCloudFileCategoryId;
            var selectParentCloudFileCategory = model.SelectParentCloudFileCategory.Length == 0 ? "" : model.SelectParentCloudFileCategory[model.SelectParentCloudFileCategory.Length - 1];
            cloudFileCategory = model.ToEntity(cloudFileCategory);
            // Same last-entry rule and the same fallback to parent id 0 as in Post.
            var parentCloudFileCategory = await _cloudFileCategoryService.GetCloudFileCategoryByGuidAsync(selectParentCloudFileCategory.ToGuid());
            // The check below gets a callback that returns a category's parent id, or 0 when the
            // id finds no category, so it can follow the parent chain up from the chosen parent;
            // choosing a child of this category as its parent is one case that reverts to the
            // stored parent.
            cloudFileCategory.ParentCloudFileCategoryId = parentCloudFileCategory?.Id ?? 0;
            // A parent that is the category itself or one of its descendants keeps the stored parent.
            if (await CommonHelper.IsSelfOrDescendantAsync(cloudFileCategory.Id, cloudFileCategory.ParentCloudFileCategoryId,
                    async id => (await _cloudFileCategoryService.GetCloudFileCategoryByIdAsync(id))?.ParentCloudFileCategoryId ?? 0))
                cloudFileCategory.ParentCloudFileCategoryId = storedParentId;
            // Nothing is written until mapping, parent lookup and the cycle check are all done.
            await _cloudFileCategoryService.UpdateCloudFileCategoryAsync(cloudFileCategory);
            return Success();
        }

        /// <summary>
        /// 删除指定的云文件分类
        /// </summary>
        /// <param name="guid">云文件分类guid</param>
        /// <returns></returns>
        [HttpDelete("{guid}")]
        public async Task<IActionResult> Delete(string guid)
        {
            // Only existence is checked before deletion; what happens to child categories or to
            // files in the category is left to the service.
            var cloudFileCategory = await _cloudFileCategoryService.GetCloudFileCategoryByGuidAsync(guid.ToGuid());
            if (cloudFileCategory is null)
            {
                return Error(ResponseCode.NotFound, "该云文件分类信息不存在或已删除");
            }
            await _cloudFileCategoryService.DeleteCloudFileCategoryAsync(cloudFileCategory);
            return Success();
        }

        /// <summary>
        /// 获取所有的云文件分类
        /// </summary>
        /// <param name="searchText">查询关键词</param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "")
        {
            // An empty searchText is passed through as is, and the factory shapes the service
            // result into the tree list model.
            var cloudFileCategory = await _cloudFileCategoryService.GetListAsync(searchText);
            var model = await _cloudFileCategoryModelFactory.PrepareCloudFileCategoryTreeListModelAsync(cloudFileCategory);

            return Json(model);
        }
    }
}
