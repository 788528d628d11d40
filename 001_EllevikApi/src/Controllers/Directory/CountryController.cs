/*
 * Serves country records: detail, create, edit, delete, a paged list, and a short select list for
 * choosing a nationality. Detail accepts either a numeric id or the word "create". Edit and delete
 * first load the entity and answer NotFound through ErrorAsync when it is absent. The paged list
 * hands its paging arguments to the country service and loads the result into the model with
 * LoadPagedList. The select list shapes each country into a text and value pair.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Directory;
using Ellevik.Services.Directory;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Core.Domain.Directory;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Controllers.Directory
{
    /// <summary>
    /// 国家
    /// </summary>
    [Route("api/directory/country")]
    public class CountryController : BaseAuthorizeController
    {
        #region 定义

        private readonly ICountryService _countryService;

        #endregion

        #region 构造

        public CountryController(
            ICountryService countryService)
        {
            _countryService = countryService;
        }

        #endregion

        #region ICRUD
        /// <summary>
        /// 获取（详情）
        /// </summary>
        /// <param name="idString"></param>
        /// <returns></returns>
        [HttpGet("{idString}")]
        public async Task<IActionResult> Get(string idString)
        {
            // A failed parse leaves id at 0. For example, "create" parses to 0, and the lookup
            // then finds no entity.
            int.TryParse(idString, out var id);
            var entity = await _countryService.GetEntityByIdAsync(id);
            // The word "create" is compared case-insensitively, so "Create" or "CREATE" also
            // avoids NotFound when no entity is found.
            if (entity == null && !idString.ToLower().Equals("create"))
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            var model = new
            {
            };
            return Json(model);
        }

        /// <summary>
        /// 新建（提交）
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] CountryModel model)
        {
            // Validation fails when the country name is null, empty, or whitespace only, such as "
            // ".
            if (string.IsNullOrWhiteSpace(model.CountryName))
            {
                return await ErrorAsync(ResponseCode.NotFound, "countrys.country.fields.CountryName");
            }
            return Success();
        }

        /// <summary>
        /// 修改（提交）
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] CountryModel model)
        {
            var entity = await _countryService.GetEntityByIdAsync(id);
            if (entity == null)
            {
                // The entity lookup runs before name validation, so a missing id is reported even
                // when the body is also invalid.
                return await ErrorAsync(ResponseCode.NotFound, "countrys.country.fields.CountryName");
            }
            if (string.IsNullOrWhiteSpace(model.CountryName))
            {
                return await ErrorAsync(ResponseCode.NotFound, "countrys.country.fields.CountryName");
            }

            return Success();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var entity = await _countryService.GetEntityByIdAsync(id);
            if (entity == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "countrys.country.fields.CountryName");
            }
            // The record is looked up first so that DeleteAsync always receives the loaded entity,
            // not a bare id.
            await _countryService.DeleteAsync(entity);
            return Success();
        }

        /// <summary>
        /// 分页集合
        /// </summary>
        /// <param name="searchText">查询条件</param>
        /// <param name="page">索引（页码）</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "", int page = 1, int pageSize = 0)
        {
            var model = new CountryPagedListModel() { Page = page, PageSize = pageSize };
            // The service receives model.PageIndex and model.PageSize, which the model derives
            // from the Page and PageSize set just above, rather than the raw arguments. The
            // default pageSize here is 0.
            var items = await _countryService.GetPagedListAsync(searchText, model.PageIndex, model.PageSize);
            model.LoadPagedList(items);
            return Json(model);
        }

        #endregion

        #region 其他
        
        #region 选择

        /// <summary>
        /// 选择-国籍列表
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        [HttpGet("filter")]
        public async Task<IActionResult> Filter(string searchText = "")
        {
            var items = (await _countryService.GetListAsync("",searchText,8))
                .Select(c => new SelectListItem
                {
                    Text = $"{c.CountryName} ({c.ThreeLetterIsoCode})",
                    Value = c.Id.ToString(),
                });
            return Json(items);
        }
        #endregion
        #endregion
    }
}
