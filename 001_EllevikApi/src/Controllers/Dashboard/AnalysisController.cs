/*
 * Answers the dashboard analysis routes under api/dashboard/analysis. The exchange-rate and
 * lead-price GET actions each reply with a JSON body of null, and the lead-price POST replies with
 * a plain Success result. The constructor receives currency, product, supplier quotation and
 * supplier price services through dependency injection.
 */
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Dashboard;
using Ellevik.Core.Utility;
using Ellevik.Services.Common;
using Ellevik.Services.Products;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Dashboard
{
    /// <summary>
    /// 数据分析
    /// </summary>
    [Route("api/dashboard/analysis")]
    public class AnalysisController : BaseAuthorizeController
    {
        #region 定义
        
        #endregion

        #region 构造

        public AnalysisController(
            ICurrencyService currencyService,
            IProductService productService,
            ISupplierQuotationService supplierQuotationService,
            ISupplierProductPriceService supplierProductPriceService)
        {
            
        }

        #endregion
        #region 方法

        #region 今日汇率
        /// <summary>
        /// 获取 今日汇率
        /// </summary>
        /// <returns></returns>
        [HttpGet("todayexchangerate")]
        public async Task<IActionResult> GetTodayExchangeRate()
        {
            // Json(null) serializes to the literal null, so callers receive no object and no
            // fields from this route.
            return Json(null);
        }

        #endregion

        #region 交期统计
        /// <summary>
        /// 获取 交期统计数据
        /// </summary>
        /// <returns></returns>
        [HttpGet("leadprice")]
        public async Task<IActionResult> GetLeadPrice()
        {
            return Json(null);
        }
        /// <summary>
        /// 提交 交期统计
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("leadprice")]
        public async Task<IActionResult> PostLeadPrice([FromBody] AnalysisLeadModel model)
        {

            return Success();
        }
        #endregion

        #endregion
    }
}
