/*
 * Provides create, read, update and delete endpoints for modules, plus two lookups for the client:
 * a select list of module purposes and a module tree filtered by purpose. Writes go through the
 * module model factory, which inserts by default and updates when given the edit flag.
 * Single-module reads also go through the factory, with a fresh ModuleModel and the parent module
 * id. Module system names are kept unique by looking up any module with the same name before
 * creating or editing.
 */
using Ellevik.Api.Factories.Account;
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Services.Localization;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Configuration
{
    [Route("api/configuration/moduleconfig")]
    public class ModuleConfigController : BaseAuthorizeController
    {
        private readonly ILocalizationService _localizationService;
        private readonly IModuleService _moduleService;
        private readonly IModuleModelFactory _moduleModelFactory;

        public ModuleConfigController(ILocalizationService localizationService, IModuleService moduleService, IModuleModelFactory moduleModelFactory)
        {
            this._localizationService = localizationService;
            this._moduleService = moduleService;
            this._moduleModelFactory = moduleModelFactory;
        }

        [HttpGet("{idString}")]
        public async Task<IActionResult> Get(string idString, int parentModuleId = 0)
        {
            // A non-numeric idString leaves id at 0 instead of failing the request.
            int.TryParse(idString, out var id);
            var module = await _moduleService.GetEntityByIdAsync(id);
            var model = await _moduleModelFactory.PrepareModuleModelAsync(new ModuleModel(), module, parentModuleId);

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] ModuleModel model)
        {
            var check = await _moduleService.GetModuleBySystemNameAsync(model.ModuleSystemName);
            // Any existing module with this system name blocks creation with a Conflict response.
            if (check != null) return await ErrorAsync(ResponseCode.Conflict, "模块系统名称已存在");
            await _moduleModelFactory.PostModuleModelAsync(model);
            return Success();
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] ModuleModel model)
        {
            var content = await _moduleService.GetEntityByIdAsync(id);
            if (content == null) return await ErrorAsync(ResponseCode.NotFound);
            var check = await _moduleService.GetModuleBySystemNameAsync(model.ModuleSystemName);
            // The same system name passes only when it belongs to the module being edited. For
            // example, editing module 7 while keeping its own name finds check.Id 7 and is
            // allowed.
            if (check != null && content.Id != check.Id) return await ErrorAsync(ResponseCode.Conflict, "模块系统名称已存在");
            // The route id replaces any id in the body, so the factory edits the module that the
            // URL addresses.
            model.Id = id;
            await _moduleModelFactory.PostModuleModelAsync(model,SubmitMethod.Edit);
            return Success();
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var content = await _moduleService.GetEntityByIdAsync(id);
            if (content == null) return await ErrorAsync(ResponseCode.NotFound);
            await _moduleService.DeleteAsync(content);
            return Success();
        }

        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre()
        {
            // The options are built from the ModulePurpose enum through the localization service.
            var items = await _localizationService.ToSelectListAsync<ModulePurpose>(false, "0");
            return Json(new { items });
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(int modulePurposeId=1)
        {
            // The integer query value is cast directly to ModulePurpose and defaults to 1 when
            // omitted. An integer with no named member is still passed through.
            var items = await _moduleModelFactory.PrepareModuleTreeListModelAsync((ModulePurpose)modulePurposeId);
            return Json(items);
        }
    }
}
