/*
 * Returns the media settings model for the store scope that is active in configuration. The
 * settings are loaded for that scope before the null check, but they are mapped into a new model
 * only when no model is passed in. A model supplied by the caller is returned unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Media;
using Ellevik.Services.Configuration;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Media;

namespace Ellevik.Api.Factories.Configuration;

public class SettingModelFactory : ISettingModelFactory
{
    #region Field

    private readonly ISettingService _settingService;
    private readonly IStoreContext _storeContext;

    #endregion

    #region Ctor

    public SettingModelFactory(ISettingService settingService, IStoreContext storeContext)
    {
        this._settingService  = settingService;
        this._storeContext   = storeContext;
    }

    #endregion

    #region Method

    /// <summary>
    /// 获得媒体设置模型
    /// </summary>
    /// <param name="model">媒体设置模型</param>
    /// <returns>媒体设置模型</returns>
    public virtual async Task<MediaSettingsModel> PrepareMediaSettingsModelAsync(MediaSettingsModel model = null)
    {
        var storeId = await _storeContext.GetActiveStoreScopeConfigurationAsync();
        var mediaSettings = await _settingService.LoadSettingAsync<MediaSettings>(storeId);
        if (model == null)
        {
            model = mediaSettings.ToSettingsModel<MediaSettingsModel>();
        }

        return model;
    }

    #endregion
}
