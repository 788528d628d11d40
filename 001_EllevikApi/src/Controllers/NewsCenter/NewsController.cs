/*
 * Manages news items addressed by Guid: fetching one for editing, creating, updating, deleting and
 * paged listing filtered by language, category and search text. Create and update share one rule:
 * the category id is the last entry of the model's SelectNewsCategory array. Create also stamps
 * the current store, a new Guid, the language resolved from the model's code and both timestamps.
 * Update maps the model onto the stored item and sets only the category and modification time
 * itself. View and list models come from the news model factory.
 */
using Ellevik.Api.Factories.NewsCenter;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.NewsCenter;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Core;
using Ellevik.Services.Localization;
using Ellevik.Services.NewsCenter;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.NewsCenter
{
    /// <summary>
    /// 新闻接口
    /// </summary>
    [Route("api/newscenter/[controller]")]
    public class NewsController : BaseAuthorizeController
    {
        #region --Fields--
        private readonly INewsService _newsService;
        private readonly ILanguageService _languageService;
        private readonly INewsModelFactory _newsModelFactory;
        #endregion

        #region --Constructor--
        public NewsController(
            INewsService newsService,
            INewsCategoryService newsCategoryService,
            ILanguageService languageService,
            INewsModelFactory newsModelFactory)
        {
            this._newsService = newsService;
            this._languageService = languageService;
            this._newsModelFactory = newsModelFactory;
        }
        #endregion

        #region --Add & Edit--
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid)
        {
            var news = await _newsService.GetNewsByGuidAsync(gid.ToGuid());
            // The literal route value "create", in any letter case, lets a missing item through so
            // the factory gets a null entity. Any other Guid with no match is NotFound.
            if (news == null && !gid.ToLower().Equals("create"))
            {
                return Error(ResponseCode.NotFound, "该新闻信息不存在或已删除");
            }
            var model = await _newsModelFactory.PrepareNewsModelAsync(new NewsModel(), news);
            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody]NewsModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Title))
            {
                return Error(ResponseCode.NotFound, "新闻标题不能为空");
            }

            // Takes the last selected entry, so ["3","17"] gives "17"; an empty array gives "0".
            var newsCategoryId = model.SelectNewsCategory.Length > 0 ? model.SelectNewsCategory[model.SelectNewsCategory.Length - 1] : "0";
            // A value that does not parse leaves the id at 0, because the TryParse result is not
            // checked.
            int.TryParse(newsCategoryId, out var newsCategoryId2);
            var news = model.ToEntity<News>();
            // StoreId and Gid are set on the server rather than taken from the model.
            news.StoreId = CurrentStore.Id;
            news.Gid = Guid.NewGuid();
            // The language is resolved after the entity is built but before insert, so an unknown
            // language code stops the request with nothing saved.
            var language = await _languageService.GetLanguageByCodeAsync(model.Lang);
            if (language == null)
            {
                return Error(ResponseCode.NotFound, "该语言不存在");
            }
            news.LanguageId = language.Id;
            news.NewsCategoryId = newsCategoryId2;
            news.ModifiedUtc = DateTime.UtcNow;
            // Creation sets both timestamps from UTC time, whereas Put refreshes only ModifiedUtc.
            news.CreatedUtc = DateTime.UtcNow;
            await _newsService.InsertNewsAsync(news);
            return Success();
        }

        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromBody]NewsModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Title))
            {
                return Error(ResponseCode.NotFound, "新闻标题不能为空");
            }
            var news = await _newsService.GetNewsByGuidAsync(gid.ToGuid());
            if (news == null)
            {
                return Error(ResponseCode.NotFound, "该新闻信息不存在或已删除");
            }
            var newsCategoryId = model.SelectNewsCategory.Length > 0 ? model.SelectNewsCategory[model.SelectNewsCategory.Length - 1] : "0";
            int.TryParse(newsCategoryId, out var newsCategoryId2);
            // Maps the model onto the loaded entity instead of building a new one. The category
            // and ModifiedUtc set below then override whatever the mapping wrote to them.
            news = model.ToEntity(news);
            news.NewsCategoryId = newsCategoryId2;
            news.ModifiedUtc = DateTime.UtcNow;
            await _newsService.UpdateNewsAsync(news);
            return Success();
        }
        #endregion

        #region --Delete--
        [HttpDelete("{gid}")]
        public async Task<IActionResult> Delete(string gid)
        {
            var news = await _newsService.GetNewsByGuidAsync(gid.ToGuid());
            if (news == null)
            {
                return Error(ResponseCode.NotFound, "该新闻信息不存在或已删除");
            }
            await _newsService.DeleteNewsAsync(news);
            return Success();
        }
        #endregion

        #region --List--
        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre()
        {
            var model = await _newsModelFactory.PrepareNewsListPreModelAsync(new NewsListPreModel { });
            return Json(model);
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string lang = "", int newsCategoryId = 0,string searchText = "", int page = 1, int pageSize = 0)
        {
            // The service receives model.PageIndex and model.PageSize, not the raw page and
            // pageSize arguments, so any conversion the model applies takes effect.
            var model = new NewsPagedListModel { Page = page, PageSize = pageSize };
            var language = await _languageService.GetLanguageByCodeAsync(lang);
            // An empty or unknown lang finds no language, and 0 is passed as the language id.
            var news = await _newsService.GetPagedListAsync(language?.Id ?? 0, newsCategoryId, searchText, model.PageIndex, model.PageSize);
            model = await _newsModelFactory.PrepareNewsPagedListModelAsync(model, news);
            return Json(model);
        }

        [HttpPost("batch")]
        public async Task<IActionResult> Batch([FromBody]NewsModel model)
        {
            await Task.Run(() => {
                Thread.Sleep(TimeSpan.FromSeconds(1));
            });
            return Success();
        }
        #endregion
    }
}
