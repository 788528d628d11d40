using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products
{
    /// <summary>
    /// Holds one language's labels and texts. LanguageId ties every other member to that language.
    /// </summary>
    public record ProductCategoryLocalizedModel : ILocalizedLocaleModel
    {
        public int LanguageId { get; set; }
        /// <summary>
        /// 语言编码
        /// </summary>
        public string UniqueCode { get; set; }

        /// <summary>
        /// 当前编码关联的国旗
        /// </summary>
        public string FlagImage { get; set; }
        /// <summary>
        /// Any text member left unassigned stays null, not empty, so callers must allow for null.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 产品
        /// </summary>
        public string ProductNoLabel { get; set; }

        /// <summary>
        /// 重量名称
        /// </summary>
        public string WeightLabel { get; set; }

        /// <summary>
        /// 产品净重名称
        /// </summary>
        public string NetWeightLabel { get; set; }
        /// <summary>
        /// 产品Sku
        /// </summary>
        public string Sku { get; set; }

        /// <summary>
        /// 重量Sku
        /// </summary>
        public string WeightSku { get; set; }

        /// <summary>
        /// 产品尺码Sku
        /// </summary>
        public string ProductSizeSku { get; set; }
        public string Description { get; set; }
    }
}
