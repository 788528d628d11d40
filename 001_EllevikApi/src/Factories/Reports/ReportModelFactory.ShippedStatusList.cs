/*
 * Builds the fixed two-option shipped-status dropdown used by the shipment-statistics part of the
 * report model factory, pairing Chinese display text with string codes.
 */
using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Directory;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data;
using Ellevik.Services.Customers;
using Ellevik.Services.Directory;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Security;

using Microsoft.AspNetCore.Mvc.Rendering;
using OfficeOpenXml;

using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Ellevik.Api.Factories.Reports
{
    /// <summary>
    /// 出货统计
    /// </summary>
    public partial class ReportModelFactory : IReportModelFactory
    {
        /// <summary>
        /// Private and static, so it uses no factory state, and each call returns a new list that a
        /// caller can change without affecting other callers.
        /// </summary>
        static List<SelectListItem> PrepareShippedStatusList()
        {
            // Value "1" means not shipped and "2" means shipped; a selected option arrives as one
            // of these strings, not a number.
            return new List<SelectListItem>
            {
                new SelectListItem{ Text = "未发货", Value = "1" },
                new SelectListItem{ Text = "已发货", Value = "2" },
            };
        }
    }
}
