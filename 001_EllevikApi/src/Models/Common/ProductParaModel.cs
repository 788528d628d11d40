namespace Ellevik.Api.Models.Common
{
    /// <summary>
    /// 商品模型
    /// </summary>
    public record ProductParaModel
    {
        /// <summary>
        /// Record equality compares ParaInfo by reference, so two products with identical attribute
        /// entries stay unequal unless they share one dictionary.
        /// </summary>
        public ProductParaModel()
        {
            // Starts empty so attributes can be added at once, but the setter still accepts null,
            // so readers must check.
            ParaInfo = new Dictionary<string, object>();
        }
        /// <summary>
        ///<br/> <lable>商品中的GUID</lable>
        ///</summary>
        public string? ProductGuid { get; set; }


        /// <summary>
        ///<br/><lable>商品编号</lable>
        ///</summary>
        public string? ProductNo { get; set; }


        /// <summary>
        ///<br/><lable>商品名称</lable>
        ///</summary>
        public string? ProductName { get; set; }


        /// <summary>
        ///<br/><lable>分类名称</lable>
        ///</summary>
        public string? CategoryName { get; set; }


        /// <summary>
        ///<br/><lable>商品数量</lable>
        ///</summary>
        public string? Quantity { get; set; }


        /// <summary>
        ///<br/><lable>商品价格</lable>
        ///</summary>
        public string? Price { get; set; }


        /// <summary>
        ///<br/><lable>成本价格</lable>
        ///</summary>
        public string? ProductCost { get; set; }

        /// <summary>
        /// <br/><lable>图片URL地址</lable>
        /// </summary>
        public string? PictureUrl { get; set; }

        /// <summary>
        ///<br/><lable>扩展属性</lable> <br/> 
        ///---属性格式{"displayName","Value"}  ---BOM相关的类型的扩展数据记录在此 <br/>
        ///</summary>
        public Dictionary<string, object>? ParaInfo { get; set; }
    }
}
