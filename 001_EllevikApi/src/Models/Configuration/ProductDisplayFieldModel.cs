/*
 * Carries one product display field setting: its type id and name, the chosen ProductCategoryBom,
 * product attribute and category ids, and SelectListItem collections that an MVC view can bind to
 * dropdowns.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Configuration
{
    public record ProductDisplayFieldModel : BaseEllevikEntityModel
    {
        public ProductDisplayFieldModel()
        {
            // Both lists start empty rather than null, so views can enumerate them without a null
            // check; SourceTypeList gets no default and may stay null.
            ProductCategoryBomList = Array.Empty<SelectListItem>();
            ProductAttributeList = Array.Empty<SelectListItem>();
        }

        /// <summary>
        /// 商品配置类型Id
        /// </summary>
        public int ProductDisplayFieldTypeId { get; set; }

        /// <summary>
        /// 商品配置类型字段名称
        /// </summary>
        public string? ProductDisplayFieldTypeName { get; set; }

        /// <summary>
        /// 商品类别物料Id
        /// </summary>
        public int ProductCategoryBomId { get; set; }

        /// <summary>
        /// 商品属性Id
        /// </summary>
        public int ProductAttributeId { get; set; }

        /// <summary>
        /// 商品类别物料所属商品类别
        /// </summary>
        public int ProductCategoryId { get; set; }

        /// <summary>
        /// 商品类别物料所属商品类别
        /// </summary>
        public string? ProductCategoryName { get; set; }

        public string? SourceType { get; set; }

        /// <summary>
        /// Width is held as text, not a number, and nothing here parses or range-checks it.
        /// </summary>
        public string? Width { get; set; }

        public IEnumerable<SelectListItem>? SourceTypeList { get; set; }

        public IEnumerable<SelectListItem> ProductCategoryBomList { get; set; }

        public IEnumerable<SelectListItem> ProductAttributeList { get; set; }
    }

}
