using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Dashboard
{
    /// <summary>
    /// 统计线索模型
    /// </summary>
    public record AnalysisLeadModel : BaseEllevikModel
    {
        /// <summary>
        /// 线索价格(人民币)
        /// </summary>
        public decimal LeadPriceCNY { get; set; }

        /// <summary>
        /// 线索价格(美元)
        /// </summary>
        public decimal LeadPriceUSD { get; set; }
    }
}
