using System.Collections.Generic;

namespace Ellevik.Services.Orders
{
    public class OrderProductData
    {
        /// <summary>
        /// Both parameter dictionaries start empty, so keys can be added or looked up before any
        /// parameters arrive. Quantity is decimal and may be fractional.
        /// </summary>
        public OrderProductData()
        {
            AttributeParaInfo = new Dictionary<string, string>();
            SepcificationParaInfo = new Dictionary<string, string>();
        }
        public string ProductNo { get; set; }
        public string ProductName { get; set; }
        public decimal SalesQuantity { get; set; }
        /// <summary>
        /// Object(Key, Value) in Attribute Parameters
        /// </summary>
        public Dictionary<string, string> AttributeParaInfo { get; set; }
        /// <summary>
        /// Object(Key, Value) in Specification Parameters
        /// </summary>
        public Dictionary<string, string> SepcificationParaInfo { get; set; }
        /// <summary>
        /// 数据最后更新日期, Timestamp格式
        /// </summary>
        public long UpdatedTimeStamp { get; set; }
    }
}
