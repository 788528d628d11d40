/*
 * Exposes read, create, update, delete and listing endpoints for news categories. Single reads and
 * list views are built by the model factory from entities fetched by the category service. Create
 * and edit both go through the factory's one post method, told apart by a SubmitMethod value.
 * Update and delete look the entity up first and stop with NotFound if it is missing.
 */
using Ellevik.Api.Factories.NewsCenter;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.NewsCenter;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Services.Localization;
using Ellevik.Services.NewsCenter;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.NewsCenter
{
    /// <summary>
    /// 新闻分类接口
    /// </summary>
    [Route("api/newscenter/[controller]")]
    public class NewsCategoryController : BaseAuthorizeController
    {
        #region --Fields--
        private readonly INewsCategoryService _newsCategoryService;
        private readonly INewsCategoryModelFactory _newsCategoryModelFactory;
        #endregion

        #region --Constructor--
        public NewsCategoryController(
            INewsCategoryService newsCategoryService,
            INewsCategoryModelFactory newsCategoryModelFactory)
        {
            this._newsCategoryService = newsCategoryService;
            this._newsCategoryModelFactory = newsCategoryModelFactory;
        }
        #endregion

        #region --Add & Edit--
        [HttpGet("{id}")]
        public async Task<IActionResult> Get(int id = 0)
        {
            // The lookup runs even for id 0, and its possibly null result is passed on.
            var newsCategory = await _newsCategoryService.GetEntityByIdAsync(id);
            // Only a positive id that finds nothing is an error. An id of 0 or less carries on,
            // and the factory receives a null entity.
            if (newsCategory == null && id > 0)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            var model = await _newsCategoryModelFactory.PrepareNewsCategoryModelAsync(new NewsCategoryModel(), newsCategory);
            return Json(model);
        }

        [HttpPost]
        public virtual async Task<IActionResult> Post([FromBody]NewsCategoryModel model)
        {
            // Only the name is checked here; the rest of the model goes to the factory as
            // received.
            if(string.IsNullOrWhiteSpace(model.NewsCategoryName))
            {
                return Error(ResponseCode.NotFound, "新闻分类名称不能为空");
            }
            await _newsCategoryModelFactory.PostNewsCategoryModelAsync(model, SubmitMethod.Create);
            return Success();
        }

        [HttpPut("{id}")]
        public virtual async Task<IActionResult> Put(int id, [FromBody]NewsCategoryModel model)
        {
            // The entity is loaded only to confirm it exists. The edit itself is driven by the
            // model passed to the factory with SubmitMethod.Edit.
            var data = await _newsCategoryService.GetEntityByIdAsync(id);
            if (data == null)
            {
                return Error(ResponseCode.NotFound, "该新闻分类信息不存在或已删除");
            }
            await _newsCategoryModelFactory.PostNewsCategoryModelAsync(model, SubmitMethod.Edit);
            return Success();
        }
        #endregion

        #region --Delete--
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var data = await _newsCategoryService.GetEntityByIdAsync(id);
            if (data == null)
            {
                return Error(ResponseCode.NotFound, "该新闻分类信息不存在或已删除");
            }
            // The entity loaded above is the object handed to the service for deletion.
            await _newsCategoryService.DeleteAsync(data);
            return Success();
        }
        #endregion

        #region --List--
        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre()
        {
            // PanelHeadTitle starts as an empty string before the factory prepares the model.
            NewsCategoryListPreModel model = new NewsCategoryListPreModel()
            {
                PanelHeadTitle = ""
            };
            model = await _newsCategoryModelFactory.PrepareNewsCategoryListPreModelAsync(model);
            return Json(model);
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "")
        {
            // The search text, empty by default, filters in the service, and the factory then
            // shapes the matching categories into a tree model.
            var newsCategories = await _newsCategoryService.GetListAsync(searchText);
            var model = await _newsCategoryModelFactory.PrepareNewsCategoryTreeListModelAsync(newsCategories);
            return Json(model);
        }
        #endregion
    }
}
