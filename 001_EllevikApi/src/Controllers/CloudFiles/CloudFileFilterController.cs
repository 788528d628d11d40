/*
 * Returns the options for the cloud file filter by letting the model factory fill a new, empty
 * CloudFileFilterModel, and takes no parameters and keeps no state of its own.
 */
using Ellevik.Api.Factories.CloudFiles;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.CloudFiles;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.CloudFiles
{
    /// <summary>
    /// 云文件搜索控制器
    /// </summary>
    [Route("api/cloudFiles/[controller]")]
    public class CloudFileFilterController : BaseAuthorizeController
    {
        private readonly ICloudFileModelFactory _cloudFileModelFactory;

        public CloudFileFilterController(ICloudFileModelFactory cloudFileModelFactory)
        {
            _cloudFileModelFactory= cloudFileModelFactory;
        }

        /// <summary>
        /// 获取云文件过滤器信息
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Get()
        {
            // A new model is passed on every call, so the response depends only on what the
            // factory fills in.
            var model = await _cloudFileModelFactory.PrepareCloudFileFilterModelAsync(new CloudFileFilterModel());
            return Json(model);
        }
    }
}
