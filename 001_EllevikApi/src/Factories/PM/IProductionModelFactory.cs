using Ellevik.Api.Models.PM;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.PM;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.PM
{
    /// <summary>
    /// 生产管理-生产订单 model factory
    /// </summary>
    public partial interface IProductionModelFactory
    {
        /// <summary>
        /// 创建 产品生产 表
        /// </summary>
        /// <param name="orderList">订单列表</param>
        /// <returns></returns>
        Task<bool> CreateProductionAsync(IList<Order> orderList);
        /// <summary>
        /// Single-order overload of the list version above; both return bool. A literal null
        /// argument matches both IList&lt;Order&gt; and Order, so it will not compile without a
        /// cast. Productions made from an order can be removed again by order id through
        /// DeleteProductionByOrderIdAsync.
        /// </summary>
        Task<bool> CreateProductionAsync(Order order);

        /// <summary>
        /// 按订单删除
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        Task DeleteProductionByOrderIdAsync(int orderId);

        /// <summary>
        /// 准备 生产管理-生产订单 预载入 模型
        /// </summary>
        /// <param name="productCategoryId">产品分类Id</param>
        /// <param name="productionListPreModel">预载入</param>
        /// <returns></returns>
        Task<ProductionListPreModel> PrepareProductionListPreModelAsync(int productCategoryId, ProductionListPreModel productionListPreModel);

        /// <summary>
        /// 准备 生产管理-生产订单 详情 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="production">产品生产</param>
        /// <param name="forExcel">是否生成Excel</param>
        /// <returns></returns>
        Task<ProductionDetailModel> PrepareProductionDetailModelAsync(ProductionDetailModel model, Production production, bool forExcel = false);

        /// <summary>
        /// 准备 生产管理-生产订单 汇总详情 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="productionIds">产品生产Id集合</param>
        /// <param name="productionProductList"></param>
        /// <param name="forExcel">是否生成excel</param>
        /// <param name="merge">是否按批号合并</param>
        /// <returns></returns>
        Task<ProductionSummaryDetailModel> PrepareProductionSummaryDetailModelAsync(ProductionSummaryDetailModel model, int[] productionIds,
            IList<ProductionProduct> productionProductList, bool forExcel = false, bool merge = false);

        /// <summary>
        /// 半成品 生产加工
        /// </summary>
        /// <param name="productionId">产品生产Id</param>
        /// <param name="planCompletedDate">计划完成日期</param>
        /// <returns></returns>
        Task SemiFinishedProductProductionAsync(int productionId, System.DateTime planCompletedDate);

        /// <summary>
        /// 原料 生产加工
        /// </summary>
        /// <param name="productionId">产品生产Id</param>
        /// <param name="planCompletedDate">计划完成日期</param>
        /// <returns></returns>
        Task RawMaterialProductionAsync(int productionId, System.DateTime planCompletedDate);

        /// <summary>
        /// 成品完成
        /// </summary>
        /// <param name="productionId">产品生产</param>
        /// <param name="completedDate">完成日期</param>
        /// <returns></returns>
        Task<bool> CompletedFinishedProductProductionAsync(int productionId, System.DateTime completedDate);

        /// <summary>
        /// 半成品完成
        /// </summary>
        /// <param name="productionId">产品生产Id</param>
        /// <param name="completedDate"></param>
        /// <returns></returns>
        Task<bool> CompletedSemiFinishedProductProductionAsync(int productionId, System.DateTime completedDate);

        /// <summary>
        /// 原材料完成
        /// </summary>
        /// <param name="productionId">产品生产Id</param>
        /// <param name="completedDate">原材料完成</param>
        /// <returns></returns>
        Task<bool> CompletedRawMaterialProductionAsync(int productionId, System.DateTime completedDate);

        /// <summary>
        /// 生产完成后出入库
        /// </summary>
        /// <param name="productionId">产品生产Id</param>
        /// <returns></returns>
        Task<bool> OutAndInWarehouseAsync(int productionId);


        /// <summary>
        /// 生成 Excel
        /// </summary>
        /// <param name="production">production</param>
        /// <returns></returns>
        Task<string> ExportToExcelAsync(Production production);

        /// <summary>
        /// 生成 Excel
        /// </summary>
        /// <param name="productCategoryId">产品分类Id</param>
        /// <param name="productionIds">产品生产Id</param>
        /// <param name="merge">是否按批号合并</param>
        /// <returns></returns>
        Task<string> ExportSummarizeToExcelAsync(int productCategoryId, int[] productionIds, bool merge = false);


        /// <summary>
        /// 生成 Excel
        /// </summary>
        /// <param name="production">production</param>
        /// <param name="saoType">沙棘类型</param>
        /// <returns></returns>
        Task<string> ExportCustomToExcelAsync(Production production, string saoType);

        /// <summary>
        /// 生成 Excel
        /// </summary>
        /// <param name="productCategoryId">产品分类Id</param>
        /// <param name="productionIds">产品生产Id</param>
        /// <param name="saoType">沙棘类型</param>
        /// <param name="merge">是否按批号合并</param>
        /// <returns></returns>
        Task<string> ExportCustomSummarizeToExcelAsync(int productCategoryId, int[] productionIds, string saoType, bool merge = false);
    }
}
