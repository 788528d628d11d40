/*
 * Exposes the media settings through a GET that returns a model built by the setting model
 * factory, and a POST that writes changes back. The POST loads the current settings for the active
 * store scope, overlays the posted model onto them, saves them for that same scope, and then
 * clears the setting cache so later reads see the new values.
 */
using Ellevik.Api.Factories.Configuration;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Media;
using Ellevik.Core.Domain.Media;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Core;
using Ellevik.Services.Configuration;

using System.Threading.Tasks;
namespace Ellevik.Api.Controllers.Configuration
{
    [Route("api/media/[controller]")]
    public class MediaSettingsController : BaseAuthorizeController
    {
        private readonly IStoreContext _storeContext;
        private readonly ISettingService _settingService;
        private readonly ISettingModelFactory _settingModelFactory;


        public MediaSettingsController(IStoreContext storeContext,
            ISettingService settingService,
            ISettingModelFactory settingModelFactory)
        {
            _storeContext = storeContext;
            _settingService = settingService;
            _settingModelFactory = settingModelFactory;
        }

        [HttpGet]
        public async Task<IActionResult> Get()
        {
            var model = await _settingModelFactory.PrepareMediaSettingsModelAsync();

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] MediaSettingsModel model)
        {
            var storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();
            var settings = await _settingService.LoadSettingAsync<MediaSettings>(storeScope);
            // The posted model is mapped onto the settings object loaded for this scope, and that
            // object is what gets saved.
            settings = model.ToSettings(settings);

            await _settingService.SaveSettingAsync(settings, storeScope);
            // This runs after the save so that setting values cached before the change are not
            // served again.
            await _settingService.ClearCacheAsync();

            return Success();
        }
    }
}
