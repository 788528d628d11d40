/*
 * Pairs a resource name with its value for one language id, adding three get/set properties over
 * private fields to the shared entity model.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Localization
{
    public record LocaleStringResourceModel: BaseEllevikEntityModel
    {
        int languageId;
        string resourceName;
        string resourceValue;
        public int LanguageId { get => languageId; set => languageId = value; }
        public string ResourceName { get => resourceName; set => resourceName = value; }
        public string ResourceValue { get => resourceValue; set => resourceValue = value; }
    }
}
