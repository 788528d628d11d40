/*
 * Runs first-time database setup over HTTP and then lets a client ask for an application restart.
 * Get reports whether the database is installed. Post refuses when it is already installed;
 * otherwise it loads the data settings, creates and initializes the database through the
 * configured provider, installs required data, marks the settings complete and saves them. A
 * static flag records that an install finished. Restart acts only when the database reads as
 * installed and that flag is set, and it clears the flag in the same step, so a repeated call does
 * not restart again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models;
using Ellevik.Core;
using Ellevik.Core.Configuration;
using Ellevik.Core.Infrastructure;
using Ellevik.Data;
using Ellevik.Data.Configuration;
using Ellevik.Services.Installation;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class InstallController : Controller
    {
        private readonly IEllevikFileProvider _fileProvider;
        /// <summary>
        /// Holds 1 from a successful install until the first restart call, and 0 otherwise. It is
        /// static so it outlives the per-request controller, and it is changed only through
        /// Interlocked, so two concurrent restart calls cannot both read 1.
        /// </summary>
        private static int _restartPending;

        public InstallController(IEllevikFileProvider fileProvider)
        {
            _fileProvider = fileProvider;
        }

        [HttpGet]
        public virtual async Task<IActionResult> Get()
        {
            var model = new ResponseResult<bool>(DataSettingsManager.IsDatabaseInstalled(false));
            return Json(model);
        }

        [HttpPost]
        public virtual async Task<IActionResult> Post([FromBody] InstallModel model)
        {
            if (DataSettingsManager.IsDatabaseInstalled(false))
            {
                return Json(new ResponseResult<ResponseCode, string>(ResponseCode.InternalServerError, "数据库已安装"));
            }

            try
            {
                var dataSettings = DataSettingsManager.LoadSettings(null, true);
                // A blank connection string ends the install before any database work is
                // attempted.
                if(string.IsNullOrWhiteSpace(dataSettings.ConnectionString))
                {
                    return Json(new ResponseResult<ResponseCode, string>(ResponseCode.InternalServerError, "数据库连接信息不存在"));
                }

                var dataProvider = DataProviderManager.GetDataProvider(dataSettings.DataProvider);
                
                dataProvider.CreateDatabase("", 10);

                dataProvider.InitializeDatabase();

                var installationService = EngineContext.Current.Resolve<IInstallationService>();
                await installationService.InstallRequiredDataAsync();

                // The completion flag is set on the loaded settings object and then written by the
                // save call that follows; the restart flag is raised only after that save returns.
                dataSettings.DataBaseInitializeComplete = true;

                AppSettingsHelper.SaveAppSettings(new List<IConfig>(1) { dataSettings }, _fileProvider,true);
                Interlocked.Exchange(ref _restartPending, 1);

                return Json(new ResponseResult<ResponseCode>(ResponseCode.OK));
            }
            catch( Exception ex)
            {
                // Any exception from creation, initialization or data install is returned as its
                // message. The completion flag is then not saved and no restart is armed.
                return Json(new ResponseResult<ResponseCode,string>(ResponseCode.InternalServerError,ex.Message));
            }
        }

        [HttpGet("restart")]
        public virtual async Task<IActionResult> Restart()
        {
            //Restart application
            if (DataSettingsManager.IsDatabaseInstalled(true) && Interlocked.Exchange(ref _restartPending, 0) == 1)
            {
                var webHelper = EngineContext.Current.Resolve<IWebHelper>();
                webHelper.RestartAppDomain();
            }
            else
            {
                return Json(new ResponseResult<ResponseCode, string>(ResponseCode.InternalServerError, "请先执行系统安装程序"));
            }

            return Json(new ResponseResult<ResponseCode>(ResponseCode.OK));
        }
    }
}
