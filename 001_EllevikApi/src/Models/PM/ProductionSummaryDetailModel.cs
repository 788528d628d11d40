using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
using System.Collections.Generic;

namespace Ellevik.Api.Models.PM
{
    /// <summary>
    /// 生产大类汇总模型
    /// </summary>
    public partial record ProductionSummaryDetailModel
    {
        /// <summary>
        /// Both lists start non-null, so a freshly built model can be filled or serialized without
        /// null checks.
        /// </summary>
        public ProductionSummaryDetailModel()
        {
            this.ProductionProductListHead = new List<TableOptionsModel>();
            this.ProductionProductList = new ProductDisplayFieldPagedListModel();

        }
        /// <summary>
        /// 产品类目Id
        /// </summary>
        public int ProductCategoryId { get; set; }
        /// <summary>
        /// 生产大类仓库Id
        /// </summary>
        public int StoreId { get; set; }

        /// <summary>
        /// 生产大类代码
        /// </summary>
        public string SystemName { get; set; }

        /// <summary>
        /// 生产大类名称
        /// </summary>
        public string ProductCategoryName { get; set; }

        public string CompanyName { get; set; }
        /// <summary>
        /// 合约批次号
        /// </summary>
        public string ContractBatchs { get; set; }
        /// <summary>
        /// 订单总重量
        /// </summary>
        public decimal OrderTotalWeight { get; set; }
        /// <summary>
        /// 上料总重量
        /// </summary>
        public decimal UpBatteryTotalWeight { get; set; }
        /// <summary>
        /// 订单总净重
        /// </summary>
        public decimal OrderTotalNetWeight { get; set; }
        /// <summary>
        /// 生产物料总数
        /// </summary>
        public decimal QuantityTotal { get; set; }
        /// <summary>
        /// 制单人姓名
        /// </summary>
        public string PreparedByRealname { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
        public string CreatedDate { get; set; }
        /// <summary>
        /// The public setters here and below can still assign null; the constructor default only
        /// covers new instances.
        /// </summary>
        public IList<TableOptionsModel> ProductionProductListHead { get; set; }
        public ProductDisplayFieldPagedListModel ProductionProductList { get; set; }

    }
}
