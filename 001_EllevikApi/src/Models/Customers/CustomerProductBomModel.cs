using System.Collections.Generic;

namespace Ellevik.Api.Models.Customers
{
    /// <summary>
    /// 客户商品BOM（物料清单）
    /// </summary>
    public record CustomerProductBomModel
    {
        /// <summary>
        /// 商品类别清单Id
        /// </summary>
        public int ProductCategoryBomId { get; set; }

        /// <summary>
        /// BOM物料清单名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 类别(分类)Id
        /// </summary>
        public int ProductCategoryId { get; set; }

        /// <summary>
        /// 对应物料商品唯一编码
        /// </summary>
        public string ProductGuid { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string ProductNo { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 标准数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 必须进行选择
        /// </summary>
        public bool MustSelect { get; set; }

        /// <summary>
        /// 自动创建，用于自动创建的数据，通常是成品
        /// </summary>
        public bool AutoCreate { get; set; }

        /// <summary>
        /// 产品属性参数表
        /// </summary>
        public Dictionary<string, object> ProductParameters { get; set; }
    }
}
