/*
 * Handles advertising category CRUD and listing under api/ad/advertisingtype. Categories are
 * addressed by integer id and are not filtered by CurrentStore. Create and edit validate the name
 * here, then pass the model to IAdvertisingTypeModelFactory.PostAdvertisingTypeModelAsync with
 * SubmitMethod.Create or SubmitMethod.Edit; the factory does the saving. Lookup and delete go
 * straight through IAdvertisingTypeService.
 */
using System.Threading.Tasks;
using Ellevik.Api.Factories.Ad;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.Ad;
using Ellevik.Core.Domain.Ad;
using Ellevik.Services.Ad;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Ad
{
    /// <summary>
    /// 广告分类API控制器
    /// </summary>
    [Route("api/ad/[controller]")]
    public class AdvertisingTypeController : BaseAuthorizeController
    {

        private readonly IAdvertisingTypeService _advertisingTypeService;
        private readonly IAdvertisingTypeModelFactory _advertisingTypeModelFactory;
        public AdvertisingTypeController(
            IAdvertisingTypeService advertisingTypeService,
            IAdvertisingTypeModelFactory advertisingTypeModelFactory
        )
        {
            _advertisingTypeService = advertisingTypeService;
            _advertisingTypeModelFactory = advertisingTypeModelFactory;
        }

        /// <summary>
        /// 获取广告分类详情
        /// </summary>
        [HttpGet("{id}")]
        public async Task<IActionResult> Get(int id = 0)
        {
            var advertisingType = await _advertisingTypeService.GetEntityByIdAsync(id);
            // Only a positive id that finds nothing is an error; for id 0 the factory receives
            // null, as it does for a missing category.
            if (advertisingType == null && id > 0)
            {
                return Error(ResponseCode.NotFound, "该广告分类不存在或已删除");
            }
            var model = await _advertisingTypeModelFactory.PrepareAdvertisingTypeModelAsync(new AdvertisingTypeModel(), advertisingType);
            return Json(model);
        }

        /// <summary>
        /// 新增
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody]AdvertisingTypeModel model)
        {
            if (string.IsNullOrWhiteSpace(model.AdvertisingTypeName))
            {
                return Error(ResponseCode.NotFound, "广告分类名称不能为空");
            }

            // Name uniqueness is checked across all categories, because GetEntityByNameAsync takes
            // no store or id.
            if (await _advertisingTypeService.GetEntityByNameAsync(model.AdvertisingTypeName) != null)
            {
                return Error(ResponseCode.NotFound, "该广告分类名称已存在");
            }
            // The factory does the insert; this controller builds no entity.
            await _advertisingTypeModelFactory.PostAdvertisingTypeModelAsync(model, SubmitMethod.Create);
            return Success();
        }

        /// <summary>
        /// 编辑
        /// </summary>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody]AdvertisingTypeModel model)
        {
            var advertisingType = await _advertisingTypeService.GetEntityByIdAsync(id);
            if (advertisingType == null)
            {
                return Error(ResponseCode.NotFound, "该广告分类不存在");
            }

            // A name match on this same category is allowed, so an unchanged name passes; only a
            // different category's Id is a conflict.
            var advertisingType2 = await _advertisingTypeService.GetEntityByNameAsync(model.AdvertisingTypeName);
            if (advertisingType2 != null && advertisingType2.Id != advertisingType.Id)
            {
                return Error(ResponseCode.NotFound, "该广告分类名称已存在");
            }

            // The route id is used only for the checks above; the factory receives the model and
            // SubmitMethod.Edit.
            await _advertisingTypeModelFactory.PostAdvertisingTypeModelAsync(model, SubmitMethod.Edit);
            return Success();
        }

        /// <summary>
        /// 删除
        /// </summary>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var advertisingType = await _advertisingTypeService.GetEntityByIdAsync(id);
            // A category with Deleted set counts as absent, so deleting it a second time returns
            // NotFound.
            if (advertisingType == null || advertisingType.Deleted)
            {
                return Error(ResponseCode.NotFound, "该广告分类信息不存在");
            }
            await _advertisingTypeService.DeleteAsync(advertisingType);
            return Success();
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "")
        {
            // searchText goes straight to the service, and all results are returned without
            // paging.
            var advertisingTypeList = await _advertisingTypeService.GetListAsync(searchText);
            var model = await _advertisingTypeModelFactory.PrepareAdvertisingTypeListModelAsync(advertisingTypeList);
            return Json(model);
        }
    }
}
