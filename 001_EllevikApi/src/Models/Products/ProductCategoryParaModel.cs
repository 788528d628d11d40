namespace Ellevik.Api.Models.Products
{
    /// <summary>
    /// 产品模型
    /// </summary>
    public record ProductCategoryParaModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        public string SystemName { get; set; }

        /// <summary>
        /// 存货分类
        /// </summary>
        public string StockClassificationStatus { get; set; }

        /// <summary>
        /// 是否启用自动生成产品编号
        /// </summary>
        public bool AutoProductNoEnabled { get; set; }

        /// <summary>
        /// 产品编号名称
        /// </summary>
        public string ProductNoLabel { get; set; }

        /// <summary>
        /// 产品名称是否启用
        /// </summary>
        public bool  ProductNameEnable { get; set; }

        /// <summary>
        /// 品牌名称是否啟用
        /// </summary>
        public bool BrandEnable { get; set; }

        /// <summary>
        /// 供货商是否启用
        /// </summary>
        public bool SupplierEnable { get; set; }

        /// <summary>
        /// 产品价格是否启用
        /// </summary>
        public bool PriceEnable { get; set; }

        /// <summary>
        /// 产品成本是否启用
        /// </summary>
        public bool ProductCostEnable { get; set; }

        /// <summary>
        /// 重量是否啟用
        /// </summary>
        public bool WeightEnable { get; set; }

        /// <summary>
        /// 实重是否启用
        /// </summary>
        public bool NetWeightEnable { get; set; }

        /// <summary>
        /// 重量
        /// </summary>
        public string WeightLabel { get; set; }

        /// <summary>
        /// 实重
        /// </summary>
        public string NetWeightLabel { get; set; }

        /// <summary>
        /// 自动计算重量是否启用
        /// </summary>
        public bool AutoCalculateWeightEnable { get; set; }

        /// <summary>
        /// 库存是否启用
        /// </summary>
        public bool StockEnable { get; set; }

        /// <summary>
         /// 安全库存是否启用
         /// </summary>
        public bool SafeStockEnable { get; set; }


        /// <summary>
        /// 警戒库存数量是否启用
        /// </summary>
        public bool WarningStockEnable { get; set; }



        /// <summary>
        /// 最大库存数量是否启用
        /// </summary>
        public bool MaxStockEnable { get; set; }


        /// <summary>
        /// 资料尺寸类型
        /// </summary>
        public string ProductSizeType { get; set; }

        /// <summary>
        /// SKU数值
        /// </summary>
        public string Sku { get; set; }
        /// <summary>
        /// 重量Sku数值
        /// </summary>
        public string WeightSku { get; set; }

        /// <summary>
        /// 产品尺寸Sku数值
        /// </summary>
        public string ProductSizeSku { get; set; }

    }
}
