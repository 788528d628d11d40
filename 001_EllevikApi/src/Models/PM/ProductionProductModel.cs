using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.PM
{
    /// <summary>
    /// 产品信息 Model
    /// </summary>
    public partial record ProductionProductModel :  BaseEllevikEntityModel
    {
       
        /// <summary>
        /// 产品Gid
        /// </summary>
        public string Gid { get; set; }
        /// <summary>
        /// 销售产品数量
        /// </summary>
        public decimal Quantity { get; set; }


    }
}
