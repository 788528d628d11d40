using System.Collections.Generic;

namespace Ellevik.Api.Models.Customers
{
    /// <summary>
    /// 客户产品
    /// </summary>
    public record CustomerProductItem
    {
        /// <summary>
        /// 商品唯一Id
        /// </summary>
        public string CustomerProductGuid { get; set; }

        /// <summary>
        /// 商品状态
        /// </summary>
        public int CustomerProductStatusId { get; set; }

        /// <summary>
        /// 商品状态
        /// </summary>
        public string CustomerProductStatusText { get; set; }

        /// <summary>
        /// 商品唯一编码
        /// </summary>
        public string ProductGuid { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string ProductNo { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 客户自有品牌
        /// </summary>
        public bool CustomerBrand { get; set; }
        
        /// <summary>
        /// 客户商品售价
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// 商品成本
        /// </summary>
        public string ProductCost { get; set; }

        /// <summary>
        /// 缩略图URL
        /// </summary>
        public string PictureUrl { get; set; }

        /// <summary>
        /// 产品属性参数表
        /// </summary>
        public Dictionary<string, object> ProductParameters { get; set; }
    }
}
