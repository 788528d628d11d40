using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using FluentValidation;

namespace Ellevik.Api.Models.Directory
{
    /// <summary>
    /// 国家/地区模型
    /// </summary>
    public record CountryModel : BaseEllevikEntityModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string CountryName { get; set; }

        /// <summary>
        /// 双字母ISO码
        /// </summary>
        public string TwoLetterIsoCode { get; set; }

        /// <summary>
        /// 三字母ISO码
        /// </summary>
        public string ThreeLetterIsoCode { get; set; }

        /// <summary>
        /// 大洲
        /// </summary>
        public string Continent { get; set; }

        /// <summary>
        /// 已发布
        /// </summary>
        public bool Published { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int DisplayOrder { get; set; }
    }
}
