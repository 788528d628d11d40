using Ellevik.Api.Framework.Models;
using System.Collections.Generic;

namespace Ellevik.Api.Models.Products
{
    /// <summary>
    /// 产品配置表属性模型
    /// </summary>
    public record ProductCategoryProductAttributeMappingModel : BaseEllevikEntityModel
    {
        public ProductCategoryProductAttributeMappingModel()
        {
            // Starts as an empty dictionary so a new model never holds null here and callers can
            // add entries without a null check.
            AttributeControlTypeList = new Dictionary<string, int>();
        }

        /// <summary>
        /// 产品分类Id
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// 名称(显示在网页上)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 系统名
        /// </summary>
        public string SystemName { get; set; }

        /// <summary>
        /// 属性Id
        /// </summary>
        public int? ProductAttributeId { get; set; }
        
        /// <summary>
        /// 是否必须
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// 是否为基本信息
        /// </summary>
        public bool IsBasicData { get; set; }
       
        /// <summary>
        /// 是否需要测量单
        /// </summary>
        public bool IsOrderList { get; set; }
        /// <summary>
        /// 属性控件类型
        /// </summary>
        public int? AttributeControlTypeId { get; set; }
       
        /// <summary>
        /// 是否展示在产品列表
        /// </summary>
        public bool IsTableList { get; set; }
      
        /// <summary>
        /// 基于表格列表展示顺序
        /// </summary>
        public int DisplayOrder { get; set; }
        /// <summary>
        /// 属性描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// The setter can replace this, even with null. A record copy made with "with" shares the
        /// same dictionary, so changing one copy's entries changes the other's.
        /// </summary>
        public Dictionary<string, int> AttributeControlTypeList { get; set; }     
    }
}
