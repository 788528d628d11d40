using Ellevik.Api.Framework.Controllers;
using Ellevik.Core.Infrastructure;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace Ellevik.Api.Controllers
{
    public abstract class BasePublicController : BaseController
    {

        /// <summary>Creates a <see cref="T:Microsoft.AspNetCore.Mvc.JsonResult" /> object that serializes the specified <paramref name="data" /> object to JSON.</summary>
        /// <param name="data">The object to serialize.</param>
        /// <returns>The created <see cref="T:Microsoft.AspNetCore.Mvc.JsonResult" /> object that serializes the specified <paramref name="data" /> to JSON format for the response body.</returns>
        
        public override JsonResult Json(object data)
        {
            // Public JSON uses the application's configured Newtonsoft settings, so it matches the
            // rest of the API. Default settings are used when the options or their settings are
            // null.
            JsonSerializerSettings settings = EngineContext.Current.Resolve<IOptions<MvcNewtonsoftJsonOptions>>()?.Value?.SerializerSettings ?? new JsonSerializerSettings();

            return Json(data, settings);
        }
    }
}
