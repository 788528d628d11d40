using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using FluentValidation;
using System;

namespace Ellevik.Api.Models.Finance
{
    /// <summary>
    /// 收款收入信息表
    /// </summary>
    public record ReceiveIncomeModel : BaseEllevikEntityModel
    {
        /// <summary>
        /// 唯一编码
        /// </summary>
        public Guid Gid { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public string CurrencyMoney { get; set; }

        /// <summary>
        /// 客户Id
        /// </summary>
        public int CustomerId { get; set; }

        /// <summary>
        /// 选择的客户信息
        /// </summary>
        public SelectListItem SelectedCustomer { get; set; }
    }
}
