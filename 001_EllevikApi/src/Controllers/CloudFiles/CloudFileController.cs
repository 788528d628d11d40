/*
 * Exposes paged listing, single read, create, update and delete of cloud files under
 * api/cloudFiles/CloudFile, with each file addressed by its Guid. The model factory builds the
 * listing and single-read responses. Writes map the posted model onto an entity and save it
 * through the file service. Every write must name an existing category, taken from the last entry
 * of the category selection array, and creation also refuses a title already used in that
 * category. New files get the current store, a fresh Gid and UTC timestamps, while updates refresh
 * only the modified time.
 */
using Ellevik.Api.Factories.CloudFiles;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.CloudFiles;
using Ellevik.Services.CloudFiles;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.CloudFiles
{
    /// <summary>
    ///  云文件接口控制器
    /// </summary>
    [Route("api/cloudFiles/[controller]")]
    public class CloudFileController : BaseAuthorizeController
    {
        /// <summary>
        /// Injected collaborators, set once in the constructor and only read afterwards.
        /// </summary>
        private readonly ICloudFileService _cloudFileService;
        private readonly ICloudFileCategoryService _cloudFileCategoryService;
        private readonly ICloudFileModelFactory _cloudFileModelFactory;

        public CloudFileController(ICloudFileService cloudFileService,
            ICloudFileCategoryService cloudFileCategoryService,
            ICloudFileModelFactory cloudFileModelFactory)
        {
            _cloudFileService = cloudFileService;
            _cloudFileCategoryService = cloudFileCategoryService;
            _cloudFileModelFactory = cloudFileModelFactory;
        }

        /// <summary>
        /// 获取分页的云文件列表
        /// </summary>
        /// <param name="filterModel">分页条件</param>
        /// <returns></returns>
        [HttpGet]
        public async Task<IActionResult> Get([FromQuery] CloudFileFilterModel filterModel)
        {
            // Paging and filter values are bound from the query string, and filtering and paging
            // are left to the factory.
            var model = await _cloudFileModelFactory.PrepareCloudFilePagedListModelAsync(filterModel);
            return Json(model);
        }

        /// <summary>
        /// 获取指定的云文件信息
        /// </summary>
        /// <param name="guid">云文件信息guid</param>
        /// <param name="lang">语言代码</param>
        /// <returns></returns>
        [HttpGet("{guid}")]
        public async Task<IActionResult> Get(string guid, string lang = "zh")
        {
            var cloudFile = await _cloudFileService.GetCloudFileByGuidAsync(guid.ToGuid());
            // As with categories, the route value "create" in any case passes with a null entity
            // so the factory builds from the empty model alone; any other unmatched Guid is
            // NotFound.
            if (cloudFile is null && !guid.ToLower().Equals("create"))
            {
                return Error(ResponseCode.NotFound, "该云文件信息不存在或已删除");
            }

            var model = await _cloudFileModelFactory.PrepareCloudFileModelAsync(new CloudFileModel(), cloudFile, lang);
            return Json(model);
        }

        /// <summary>
        /// 新增云文件信息
        /// </summary>
        /// <param name="model">云文件信息model对象</param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] CloudFileModel model)
        {
            // A title is required. The failure uses the NotFound code.
            if (string.IsNullOrWhiteSpace(model.Title))
            {
                return Error(ResponseCode.NotFound, "云文件标题不能为空");
            }
            // The last entry wins, for example [A, B] selects B; an empty array gives an empty
            // string to look up.
            var selectCloudFileCategory = model.SelectCloudFileCategory.Length == 0 ? "" : model.SelectCloudFileCategory[model.SelectCloudFileCategory.Length - 1];

            var cloudFileCategory = await _cloudFileCategoryService.GetCloudFileCategoryByGuidAsync(selectCloudFileCategory.ToGuid());
            // A file's category is mandatory, unlike a category's parent, so a missing match ends
            // the request here.
            if (cloudFileCategory is null)
            {
                return Error(ResponseCode.NotFound, "该云文件分类不存在或已删除");
            }
            // Title uniqueness is checked within the chosen category only, so the same title may
            // exist in another category.
            var existingNamedCategoryBudget = await _cloudFileService.GetCloudFileByTitleAsync(model.Title, cloudFileCategory.Id);
            if (existingNamedCategoryBudget is not null)
            {
                return Error(ResponseCode.NotFound, "云文件标题已存在");
            }

            // Store, Gid, category and both timestamps are assigned after mapping, so the server
            // always sets these values.
            var cloudFile = model.ToEntity<Core.Domain.CloudFiles.CloudFile>();
            cloudFile.StoreId = CurrentStore.Id;
            cloudFile.Gid = Guid.NewGuid();
            cloudFile.CloudFileCategoryId = cloudFileCategory.Id;
            cloudFile.ModifiedUtc = DateTime.UtcNow;
            cloudFile.CreatedUtc = DateTime.UtcNow;
            await _cloudFileService.InsertCloudFileAsync(cloudFile);

            return Success();
        }

        /// <summary>
        /// 修改云文件信息
        /// </summary>
        /// <param name="guid">云文件信息guid</param>
        /// <param name="model">云文件信息model对象</param>
        /// <returns></returns>
        [HttpPut("{guid}")]
        public async Task<IActionResult> Put(string guid, [FromBody] CloudFileModel model)
        {
            // Update checks the title before it looks up the file, so a blank title reports the
            // title error even when the Guid matches nothing.
            if (string.IsNullOrWhiteSpace(model.Title))
            {
                return Error(ResponseCode.NotFound, "云文件标题不能为空");
            }
            var cloudFile = await _cloudFileService.GetCloudFileByGuidAsync(guid.ToGuid());

            if (cloudFile is null)
            {
                return Error(ResponseCode.NotFound, "该云文件信息不存在或已删除");
            }
            var selectCloudFileCategory = model.SelectCloudFileCategory.Length == 0 ? "" : model.SelectCloudFileCategory[model.SelectCloudFileCategory.Length - 1];
            // Mapping onto the loaded entity happens before the category check, and when the
            // category is missing the changed entity is not saved.
            cloudFile = model.ToEntity(cloudFile);
            var cloudFileCategory = await _cloudFileCategoryService.GetCloudFileCategoryByGuidAsync(selectCloudFileCategory.ToGuid());
            if (cloudFileCategory is null)
            {
                return Error(ResponseCode.NotFound, "该云文件分类不存在或已删除");
            }
            // Only ModifiedUtc is set on update, and CreatedUtc is not touched here.
            cloudFile.CloudFileCategoryId = cloudFileCategory.Id;
            cloudFile.ModifiedUtc = DateTime.UtcNow;
            await _cloudFileService.UpdateCloudFileAsync(cloudFile);
            return Success();
        }

        /// <summary>
        /// 删除指定的云文件信息
        /// </summary>
        /// <param name="guid">云文件信息guid</param>
        /// <returns></returns>
        [HttpDelete("{guid}")]
        public async Task<IActionResult> Delete(string guid)
        {
            var cloudFile = await _cloudFileService.GetCloudFileByGuidAsync(guid.ToGuid());
            if (cloudFile is null)
            {
                return Error(ResponseCode.NotFound, "该云文件信息不存在或已删除");
            }
            // Only existence is checked before deletion.
            await _cloudFileService.DeleteCloudFileAsync(cloudFile);
            return Success();
        }
    }
}
