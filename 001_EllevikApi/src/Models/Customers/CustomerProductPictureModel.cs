/*
 * Holds one customer product picture, with its optional type, title, file name, picture content as
 * a string and an unlock flag, plus a map from string keys to int values for picture types.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Ellevik.Api.Models.Customers
{
    /// <summary>
    /// 客户产品图片
    /// </summary>
    public record CustomerProductPictureModel : BaseEllevikEntityModel
    {
        public CustomerProductPictureModel()
        {
            // The map starts empty, not null, so lookups and enumeration work before it is filled.
            PictureTypeList = new Dictionary<string, int>();
        }

        /// <summary>
        /// Nullable, so a picture may have no type set.
        /// </summary>
        public int? PictureTypeId { get; set; }
        /// <summary>
        /// 图片标题
        /// </summary>
        public string TitleAttribute { get; set; }
        /// <summary>
        /// 图片名字
        /// </summary>
        public string Filename { get; set; }
        /// <summary>
        /// 图片base
        /// </summary>
        public string Picture { get; set; }
        /// <summary>
        /// 解锁商品操作
        /// </summary>
        public bool UnlockOperate { get; set; }

        public Dictionary<string, int> PictureTypeList { get; set; }
    }
}
