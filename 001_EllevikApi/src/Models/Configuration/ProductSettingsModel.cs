using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Configuration
{
    /// <summary>
    /// Holds product switches, ProductNoDigits and default cost prices in two currencies. Prices
    /// are decimal, so sums like 0.1 + 0.2 stay exactly 0.3. Unset values default to false, zero
    /// digits and zero prices.
    /// </summary>
    public record ProductSettingsModel : BaseEllevikEntityModel, ISettingsModel
    {

        /// <summary>
        /// 编号自动开始位数
        /// </summary>
        public int ProductNoDigits { get; set; }

        /// <summary>
        /// 启用价格
        /// </summary>
        public bool PriceEnabled { get; set; }

        /// <summary>
        /// 启用数量
        /// </summary>
        public bool QuantityEnabled { get; set; }

        /// <summary>
        /// 是否启用SKU
        /// </summary>
        public bool SkuEnabled { get; set; }
        /// <summary>
        /// 是否启用成本
        /// </summary>
        public bool ProductCostEnabled { get; set; }

        /// <summary>
        /// 是否启用商品毛重
        /// </summary>
        public bool GrossWeightEnabled { get; set; }

        /// <summary>
        /// 是否启用商品商品重量
        /// </summary>
        public bool ProductWeightEnabled { get; set; }

        /// <summary>
        /// 是否启用规格
        /// </summary>
        public bool ProductSizeEnabled { get; set; }


        /// <summary>
        /// 是否允许库存低于0.以及是否允许用库存默认值添加库存
        /// </summary>
        public bool AllowStockMinus { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal LeadPrice { get; set; }
        /// <summary>
        /// 成本价美金
        /// </summary>
        public decimal LeadPriceUSD { get; set; }

        /// <summary>
        /// 修复的商品Id
        /// 开头商品，约定为空头
        /// </summary>
        public int BeginRepairProductId { get; set; }
    }
}
