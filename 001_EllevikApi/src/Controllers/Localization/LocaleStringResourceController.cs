/*
 * Serves create, read, update and delete, paged listing, Excel import, XML export and bulk
 * clearing of per-language string resources under api/localization/LocaleStringResource.
 * Language-scoped actions first resolve the language from its code and answer NotFound if it is
 * absent. Resources are then read and written through the string-resource service, while the
 * factory builds paged list models and turns Excel rows into stored resources. Create and update
 * both reject blank names or values, and refuse a name already used in the model's language.
 * Export and clear read every resource of the language in one page before acting.
 */
using Ellevik.Api.Controllers;
using Ellevik.Api.Factories.Localization;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Localization;
using Ellevik.Core.Domain.Localization;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ellevik.Core.Utility;

namespace Ellevik.Api.Controllers.Localization
{
    /// <summary>
    /// 表示后台 API 区域的语言字符串资源控制器基类
    /// </summary>
    [Route("api/localization/[controller]")]
    [ApiController]
    public class LocaleStringResourceController : BaseAuthorizeController
    {
        #region Fields

        /// <summary>
        /// Resolves languages by code; every action taking a lang argument starts with this lookup.
        /// </summary>
        private readonly ILanguageService _languageService;
        private readonly ILocalizationService _localizationService;
        private readonly ILocaleStringResourceService _localeStringResourceService;
        /// <summary>
        /// Builds the paged list model and performs the Excel import, returning how many resources
        /// each import changed.
        /// </summary>
        private readonly ILocaleStringResourceFactory _localeStringResourceFactory;

        #endregion

        #region Ctor

        /// <summary>
        /// 初始化 <see cref="LocaleStringResourceController"/> 类的新实例
        /// </summary>
        public LocaleStringResourceController(ILanguageService languageService,
            ILocalizationService localizationService,
            ILocaleStringResourceService localeStringResourceService,
            ILocaleStringResourceFactory localeStringResourceFactory)
        {
            _languageService = languageService;
            _localizationService = localizationService;
            _localeStringResourceService = localeStringResourceService;
            _localeStringResourceFactory = localeStringResourceFactory;
        }

        #endregion

        #region Methods

        // 获取
        [HttpGet]
        public virtual async Task<IActionResult> Get(string lang,
            string searchText = "", int page = 1, int pageSize = 0)
        {
            var language = await _languageService.GetLanguageByCodeAsync(lang, false);
            if (language == null)
                return Error(ResponseCode.NotFound, "信息为空或已删除");

            //prepare model
            var model = new LocaleStringResourcePagedListModel
            {
                Page = page,
                PageSize = pageSize
            };


            // Paging comes from the model's PageIndex and PageSize, not the raw page argument, so
            // whatever the model derives from Page and PageSize applies here; results are ordered
            // by ascending id.
            var locales = await _localeStringResourceService.GetPagedListAsync(language.Id, searchText, model.PageIndex, model.PageSize, Core.Domain.Common.SortType.IdAsc);

            // The factory receives both the request model and the fetched page, and returns the
            // model that is sent back.
            model = await _localeStringResourceFactory.PrepareLocaleStringResourcePagedListModelAsync(model, locales);

            return Json(model);
        }

        // 获取详情
        [HttpGet("{id}")]
        public virtual async Task<IActionResult> Get(int id,string lang)
        {
            var language = await _languageService.GetLanguageByCodeAsync(lang, false);
            if (language == null)
                return Error(ResponseCode.NotFound, "信息为空或已删除");
            LocaleStringResourceModel model;
            var localeStringResource = await _localeStringResourceService.GetEntityByIdAsync(id);
            // An unknown id does not yield NotFound: the reply is an empty model whose LanguageId
            // is the requested language, while a found resource is mapped as stored.
            if (localeStringResource == null)
            {
                model = new LocaleStringResourceModel()
                {
                    LanguageId = language.Id
                };
            }
            else
            {
                model = localeStringResource.ToModel<LocaleStringResourceModel>();
            }
            return Json(model);
        }

        // 新建
        [HttpPost]
        public virtual async Task<IActionResult> Post([FromBody] LocaleStringResourceModel model)
        {
            //check name
            if (string.IsNullOrWhiteSpace(model.ResourceName))
                return Error(ResponseCode.NotFound, "字符串资源名称不能为空");

            //check value
            if (string.IsNullOrWhiteSpace(model.ResourceValue))
                return Error(ResponseCode.NotFound, "字符串资源值不能为空");

            //check duplicate resource
            var resource = await _localeStringResourceService.GetLocaleStringResourceByNameAsync(model.LanguageId, model.ResourceName);
            // The name is checked only within model.LanguageId, so the same name may exist in
            // other languages; a clash is reported with the InternalServerError code.
            if (resource != null)
                return Error(ResponseCode.InternalServerError, "资源名称已存在");

            var localeStringResource = model.ToEntity<LocaleStringResource>();

            await _localeStringResourceService.InsertAsync(localeStringResource);

            return Success();
        }

        // 更新
        [HttpPut("{id}")]
        public virtual async Task<IActionResult> Put(int id, [FromBody] LocaleStringResourceModel model)
        {
            //check name
            if (string.IsNullOrWhiteSpace(model.ResourceName))
                return Error(ResponseCode.NotFound, "字符串资源名称不能为空");

            //check value
            if (string.IsNullOrWhiteSpace(model.ResourceValue))
                return Error(ResponseCode.NotFound, "字符串资源值不能为空");


            var localeStringResource = await _localeStringResourceService.GetEntityByIdAsync(id);
            if (localeStringResource == null)
                return Error(ResponseCode.NotFound, "字符串资源不存在或已删除");

            //check duplicate resource
            var resource = await _localeStringResourceService.GetLocaleStringResourceByNameAsync(model.LanguageId, model.ResourceName);
            // The record being edited is excluded from the clash check. For example, saving
            // resource 5 under its own name passes, while taking a name held by resource 7 fails.
            // The check uses the language from the request body.
            if (resource != null && resource.Id != id)
                return Error(ResponseCode.InternalServerError, "资源名称已存在");

            // The request model is mapped onto the loaded entity instance, which is then updated.
            localeStringResource = model.ToEntity(localeStringResource);
            await _localeStringResourceService.UpdateAsync(localeStringResource);
            return Success();
        }

        // 删除
        [HttpDelete("{id}")]
        public virtual async Task<IActionResult> Delete(int id)
        {
            var localeStringResource = await _localeStringResourceService.GetEntityByIdAsync(id);
            if (localeStringResource == null)
                return Error(ResponseCode.NotFound, "字符串资源不存在或已删除");

            await _localeStringResourceService.DeleteAsync(localeStringResource);

            return Success();
        }

        // 导入
        [HttpPost("import/{lang}")]
        public async Task<IActionResult> Import(string lang, [FromForm] ImportLocaleStringResourceModel model)
        {
            var language = await _languageService.GetLanguageByCodeAsync(lang, false);
            if (language == null)
                return Error(ResponseCode.NotFound, "信息为空或已删除");

            int updatedCount = 0;
            // Files are processed only when their combined length is above zero. If at least one
            // file has content, every file in the set is parsed, including empty ones.
            if (model.Files.Sum(f => f.Length) > 0)
            {
                foreach (var file in model.Files)
                {
                    var listCellInfo = ExcelHelper.ImportExcel(file);
                    // Each file's cells go to the factory with the resolved language, and the
                    // per-file counts are summed; files reporting 3 and 4 give 7 in the response.
                    updatedCount += await _localeStringResourceFactory.ImportFromExcelAsync(language, listCellInfo);
                }
            }

            return Success(updatedCount);
        }

        // 导出
        [HttpGet("export/{lang}")]
        public async Task<IActionResult> Export(string lang)
        {
            var language = await _languageService.GetLanguageByCodeAsync(lang, false);
            if (language == null)
                return Error(ResponseCode.NotFound, "信息为空或已删除");

            // Page 0 with size int.MaxValue fetches the whole language in one call; the result
            // only serves to stop an export of a language with no resources.
            var resources = await _localeStringResourceService.GetPagedListAsync(language.Id, "", 0, int.MaxValue);
            if (resources.Count == 0)
                return Error(ResponseCode.NotFound, "当前信息为空，没有可以导出的信息");

            // The XML is produced by the localization service, then UTF-8 encoded and returned as
            // a language_pack.xml download.
            var xml = await _localizationService.ExportResourcesToXmlAsync(language);
            return File(Encoding.UTF8.GetBytes(xml), "application/xml", "language_pack.xml");
        }

        // 清空
        [HttpGet("clear/{lang}")]
        public async Task<IActionResult> Clear(string lang)
        {
            var language = await _languageService.GetLanguageByCodeAsync(lang, false);
            if (language == null)
                return Error(ResponseCode.NotFound, "信息为空或已删除");

            // All resources of the language are read in one page and deleted together in a single
            // service call.
            var resources = await _localeStringResourceService.GetPagedListAsync(language.Id, "", 0, int.MaxValue, Core.Domain.Common.SortType.IdAsc);
            await _localeStringResourceService.DeleteAsync(resources);

            return Success();
        }

        #endregion
    }
}
