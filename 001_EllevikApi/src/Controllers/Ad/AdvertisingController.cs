/*
 * Exposes advertising records over HTTP under api/ad/advertising, and addresses each record by a
 * GUID string in the route. Reads and deletes go through the advertising service. Model building,
 * creation and editing are handed to the advertising model factory, which is told by a
 * SubmitMethod whether a post creates or edits. Before either write, the submitted language code
 * must resolve through the language service, or an error result is returned. The list endpoint
 * turns a language code into an id and passes the result of the paged service query to the
 * factory.
 */
using Ellevik.Api.Factories.Ad;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Ad;
using Ellevik.Services.Ad;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;
using Ellevik.Services.Seo;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Ad
{
    /// <summary>
    /// 广告控制器
    /// </summary>
    [Route("api/ad/[controller]")]
    public class AdvertisingController : BaseAuthorizeController
    {
        #region attribute
        private IAdvertisingService _advertisingService;
        private ILanguageService _languageService;
        private IAdvertisingModelFactory _advertisingModelFactory;
        #endregion

        #region Constructor
        public AdvertisingController(IAdvertisingService advertisingService,
            IAdvertisingTypeService advertisingTypeService,
            IUrlRecordService urlRecordService,
            IPictureService pictureService,
            ILanguageService languageService,
            IAdvertisingModelFactory advertisingModelFactory)
        {
            _advertisingService = advertisingService;
            _languageService = languageService;
            _advertisingModelFactory = advertisingModelFactory;
        }
        #endregion

        #region method
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid)
        {          
            // The entity goes to the factory without a null check, so the factory decides what an
            // unknown gid produces.
            var advert_item = await _advertisingService.GetEntityByByGidAsync(gid.ToGuid());
            var model = await _advertisingModelFactory.PrepareAdvertisingModelAsync(new AdvertisingModel(), advert_item);
            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromForm] AdvertisingModel model)
        {
            // A blank or whitespace-only title is rejected before the language check, so a request
            // that fails both checks reports only the title error.
            if (string.IsNullOrWhiteSpace(model.Title))
            {
                return Error(ResponseCode.NotFound, "标题不能为空");
            }

            // The language code must match an existing language; a null lookup stops the create
            // before the factory is called.
            if (await _languageService.GetLanguageByCodeAsync(model.Lang) == null)
            {
                return Error(ResponseCode.NotFound, "该语言不存在");
            }

            await _advertisingModelFactory.PostAdvertisingModelAsync(model, SubmitMethod.Create);
            return Success(null);
        }

        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromForm] AdvertisingModel model)
        {
            // The loaded entity only confirms that the record exists; the factory receives the
            // posted model with SubmitMethod.Edit, not this entity.
            var advertising = await _advertisingService.GetEntityByByGidAsync(gid.ToGuid());
            if (advertising == null)
            {
                return Error(ResponseCode.NotFound, "该广告信息不存在");
            }

            if (await _languageService.GetLanguageByCodeAsync(model.Lang) == null)
            {
                return Error(ResponseCode.NotFound, "该语言不存在");
            }

            await _advertisingModelFactory.PostAdvertisingModelAsync(model, SubmitMethod.Edit);
            return Success(null);
        }

        [HttpDelete("{gid}")]
        public async Task<IActionResult> Delete(string gid)
        {
            var advertising = await _advertisingService.GetEntityByByGidAsync(gid.ToGuid());            

            if (advertising == null)
            {
                return Error(ResponseCode.NotFound, "该广告信息不存在");
            }

            // Deletion uses the entity loaded above, so an unknown gid never reaches the service's
            // delete.
            await _advertisingService.DeleteAsync(advertising);
            return Success(null);
        }

        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre()
        {
            // The pre-list model is built from a fresh instance, and no request arguments are
            // involved.
            var model = await _advertisingModelFactory.PrepareAdvertisingListPreModelAsync(new AdvertisingListPreModel());
            return Json(model);
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string lang = "", int advertisingtypeid = 0, string searchText = "", int page = 1, int pageSize = 0)
        {
            var model = new AdvertisingPagedListModel
            {
                Page = page,
                PageSize = pageSize
            };

            // An empty or unknown lang yields a null language, which becomes id 0 in the query
            // below; for example, lang "" sends language id 0 together with the given type id and
            // search text.
            var language = await _languageService.GetLanguageByCodeAsync(lang);

            // Paging uses the model's PageIndex and PageSize properties rather than the raw page
            // argument, so the model controls how page numbers map to indexes.
            var advertising = await _advertisingService.GetPagedListAsync(language?.Id ?? 0, advertisingtypeid, searchText, model.PageIndex, model.PageSize);
           

            model = await _advertisingModelFactory.PrepareAdvertisingPagedListModelAsync(model, advertising);

            return Json(model);
        }

        #endregion      
    }
}
