using System.Threading.Tasks;
using Ellevik.Api.Models.Media;

namespace Ellevik.Api.Factories.Configuration
{
    /// <summary>
    /// Represents the setting model factory
    /// </summary>
    public partial interface ISettingModelFactory
    {

        /// <summary>
        /// Prepare media settings model
        /// </summary>
        /// <param name="model">Media settings model</param>
        /// <returns>Media settings model</returns>
        Task<MediaSettingsModel> PrepareMediaSettingsModelAsync(MediaSettingsModel model = null);
    }
}
