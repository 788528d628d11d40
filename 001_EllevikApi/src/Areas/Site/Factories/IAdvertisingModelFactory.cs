/*
 * Declares one async builder that returns the list of advertising models for a given advertising
 * type id.
 */
using Ellevik.Api.Areas.Site.Models;

namespace Ellevik.Api.Areas.Site.Factories;

public interface IAdvertisingModelFactory
{
    /// <summary>
    /// 准备AdvertisingModel
    /// </summary>
    /// <param name="advertisingTypeId"></param>
    /// <returns></returns>
    Task<IList<AdvertisingModel>> PrepareAdvertisingModeListAsync(int advertisingTypeId);
}
