/*
 * Base for configuration controllers that requires authorization and routes each subclass under
 * api/ plus its controller name.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Infrastructure.Extensions;
using Ellevik.Api.Framework.Mvc.Filters;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers
{
    [Authorize(ignore: false)]
    [Route("api/[controller]")]
    [ApiController]
    public abstract class BaseSystemConfigController : BaseController
    {

    }
}
