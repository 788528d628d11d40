/*
 * Carries one contract charge between the API and a form: the contract it belongs to, charge type,
 * whether it is income, amount and currency, plus option lists for picking the charge type and
 * currency.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ellevik.Api.Models.Contracts
{
    /// <summary>
    /// 合同费用类型
    /// </summary>
    public record ContractChargeModel : BaseEllevikEntityModel
    {
        public ContractChargeModel()
        {
            // Both option lists start as empty arrays rather than null, so callers can enumerate
            // them before any options are filled in.
            ChargeTypeList = Array.Empty<SelectListItem>();
            CurrencyList = Array.Empty<SelectListItem>();
        }

        /// <summary>
        /// 合同Gid
        /// </summary>
        public string ContractGid { get; set; }
        public int ChargeTypeId { get; set; }
        public bool IsIncome { get; set; }
        public decimal? ChargeMoney { get; set; }
        public int CurrencyId { get; set; }
        public string Description { get; set; }
        public IEnumerable<SelectListItem> ChargeTypeList { get; set; }
        public IEnumerable<SelectListItem> CurrencyList { get; set; }
    }
}
