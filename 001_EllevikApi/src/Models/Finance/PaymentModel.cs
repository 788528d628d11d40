using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using System.Collections.Generic;

namespace Ellevik.Api.Models.Finance
{
    /// <summary>
    /// 收款/代付款信息表
    /// </summary>
    public record PaymentModel : BaseEllevikEntityModel
    {
        /// <summary>
        /// Both option lists start empty rather than null, so a view can enumerate them before any
        /// items are added.
        /// </summary>
        public PaymentModel()
        {
            PaymentMethodList = new List<SelectListItem>();
            ProgressPaymentList = new List<SelectListItem>();
        }

        /// <summary>
        /// 合同Gid
        /// </summary>
        public string ContractGid { get; set; }

        /// <summary>
        /// 客户Id
        /// </summary>
        public int CustomerId { get; set; }

        /// <summary>
        /// 付款方式
        /// </summary>
        public int PaymentMethodId { get; set; }

        /// <summary>
        /// 运费率
        /// </summary>
        public decimal? FreightPremium { get; set; }

        /// <summary>
        /// 收付款进度
        /// </summary>
        public int ProgressPaymentId { get; set; }

        /// <summary>
        /// 账期
        /// </summary>
        public int Deadline { get; set; }

        /// <summary>
        /// 是否固定定金
        /// </summary>
        public bool FixedDepositEnabled { get; set; }

        /// <summary>
        /// 固定定金金额
        /// </summary>
        public decimal FixedDepositMoney { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Dropdown choices for PaymentMethodId.
        /// </summary>
        public  IList<SelectListItem> PaymentMethodList { get; set; }

        /// <summary>
        /// Dropdown choices for ProgressPaymentId.
        /// </summary>
        public  IList<SelectListItem> ProgressPaymentList { get; set; }
    }
}
