/*
 * Gives authorized controllers shorthand access to the current store, the current user and that
 * user's module permissions. Each value is resolved from the engine container and waited on
 * synchronously every time it is read.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Infrastructure.Extensions;
using Ellevik.Api.Framework.Mvc.Filters;
using Ellevik.Api.Models.Account;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Stores;
using Ellevik.Core.Infrastructure;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System.Collections.Generic;

namespace Ellevik.Api.Controllers
{

    [Authorize(ignore: false)]
    public abstract class BaseAuthorizeController : BaseController
    {

        protected Store CurrentStore => EngineContext.Current.Resolve<IStoreContext>().GetCurrentStoreAsync().Result;

        protected Userinfo CurrentUserinfo => EngineContext.Current.Resolve<IWorkContext>().GetCurrentUserinfoAsync().Result;

        /// <summary>
        /// Nothing is cached: each read fetches CurrentUserinfo again and reruns the permission
        /// query with its Id.
        /// </summary>
        protected List<Nodes> Permissions => EngineContext.Current.Resolve<Factories.Account.IUserinfoModelFactory>().UserModulePermissionsAsync(CurrentUserinfo.Id).Result;

    }
}
