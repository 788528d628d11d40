/*
 * Holds one language's country name, flag image and unique code, as a locale entry keyed by its
 * LanguageId.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Directory
{
    /// <summary>
    /// 国家/地区本地化模型
    /// </summary>
    public record CountryLocalizedModel : ILocalizedLocaleModel
    {
        public int LanguageId { get; set; }

        public string UniqueCode { get; set; }

        public string FlagImage { get; set; }

        public string CountryName { get; set; }
    }
}
