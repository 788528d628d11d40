/*
 * Serves the per-continent country report. The preload endpoint sends the continent choices, the
 * default selection and a default date range. The list endpoint loads one continent's countries
 * and has the model factory build the report for the chosen UTC range. The continent is matched by
 * its text value, so the list values, the preload default and GetList's default parameter must
 * agree.
 */
using Ellevik.Api.Factories.Reports;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Directory;
using Ellevik.Services.Directory;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Reports;

[Route("api/reports/countryreport")]
public class CountryReportController : BaseAuthorizeController
{
    #region Fields
    private readonly ICountryService _countryService;
    private readonly IReportModelFactory _reportModelFactory;

    #endregion

    #region Ctor

    public CountryReportController(ICountryService countryService,
        IReportModelFactory reportModelFactory)
    {
        _countryService = countryService;
        _reportModelFactory = reportModelFactory;
    }

    #endregion

    /// <summary>
    /// 列表页预加载数据
    /// </summary>
    /// <returns></returns>
    [HttpGet("listpre")]
    public IActionResult GetListPre()
    {
        var (startDate, endDate) =
            CommonHelper.ConvertToUtcRangeWithDefault("", "",true);

        // Text and Value hold the same continent name because that name is what GetList receives
        // as continent.
        var selectItems = new List<SelectListItem>
        {
            new SelectListItem{ Text="亚洲", Value="亚洲"},
            new SelectListItem{ Text = "欧洲", Value = "欧洲" },
            new SelectListItem{ Text = "北美洲", Value = "北美洲" },
            new SelectListItem{ Text = "南美洲", Value = "南美洲" },
            new SelectListItem{ Text = "非洲", Value = "非洲" },
            new SelectListItem{ Text = "大洋洲", Value = "大洋洲" }
        };
        // The default selection is carried under the storeId key and equals the first list item.
        var model = new
        {
            storeId = "亚洲",
            rangeStart = startDate,
            rangeEnd = endDate,
            selectItems
        };
        return Json(model);
    }

    /// <summary>
    /// 获取列表
    /// </summary>
    /// <returns></returns>
    [HttpGet("list")]
    public async Task<IActionResult> GetList(string continent = "亚洲",string rangeStart="", string rangeEnd="")
    {
        IList<Country> countries;
        // Empty bounds, as on first load, fall back to the helper's default range.
        var (startDate, endDate) =
            CommonHelper.ConvertToUtcRangeWithDefault(rangeStart, rangeEnd,true);

        var model = new CountryReportPagedListModel();
        
        // The call passes an empty second filter and int.MaxValue as the last argument.
        countries = await _countryService.GetListAsync(continent, "", int.MaxValue);
        model = await _reportModelFactory.PrepareCountryReportPagedListModel(model, countries, startDate, endDate);
        
        return Json(model);
    }
}
