/*
 * Builds the department view models used by the API: an edit form with per-language names and a
 * parent-department picker, the column headers for the department list, and the rows of a paged
 * department grid. PrepareDeptModelAsync copies the entity into the model, then has
 * ILocalizedModelFactory build one locale entry per language, and finally builds the parent list
 * through the private PrepareParentDeptListAsync. The grid method works from an already paged
 * entity list and looks up each row's parent department by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Rendering;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Account;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Ellevik.Services.Localization;
using Ellevik.Services.Security;
using Ellevik.Api.Factories.Localization;

namespace Ellevik.Api.Factories.Account;


/// <summary>
/// Represents the Account model factory implementation
/// </summary>
public class DeptModelFactory : IDeptModelFactory
{
    #region Fields

    private readonly IDeptService _deptService;
    private readonly ILocalizationService _localizationService;
    private readonly ILocalizedModelFactory _localizedModelFactory;

    #endregion

    #region Ctor

    public DeptModelFactory(IDeptService deptService, ILocalizationService localizationService, ILocalizedModelFactory localizedModelFactory)
    {
        _deptService = deptService;
        _localizationService = localizationService;
        _localizedModelFactory = localizedModelFactory;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Prepare department model
    /// </summary>
    /// <param name="model">Department model</param>
    /// <param name="dept">Department</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task<DeptModel> PrepareDeptModelAsync(DeptModel model, Dept dept)
    {
        // Stays null for a new department, so PrepareLocalizedModelsAsync receives no action that
        // fills names into the locale entries.
        Func<DeptLocalizedModel, int, Task> localizedModelConfiguration = null;

        //fill in model values from the entity
        if (dept != null)
        {
            //fill in model values from the entity
            model = dept.ToModel<DeptModel>();

            //define localized model configuration action
            localizedModelConfiguration = async (locale, languageId) =>
            {
                // Runs once per language the localized factory hands in, copying that language's
                // stored DeptName into the matching locale entry.
                locale.DeptName = await _localizationService.GetLocalizedAsync(dept, entity => entity.DeptName, languageId, false, false);
            };
        }

        model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync<DeptLocalizedModel>(localizedModelConfiguration);

        // Passes the model's own Id so the department is left out of its own parent choices.
        model.ParentDeptList = await PrepareParentDeptListAsync(model.Id);

        return model;
    }
    /// <summary>
    /// Defines the grid columns; each Field value matches a property name of the rows built in
    /// PrepareDeptPagedListModelAsync, and each Header is looked up as a localized resource.
    /// </summary>
    public virtual async Task<DeptListPreModel> PrepareDeptListPreModelAsync(DeptListPreModel preModel)
    {
        // prepare available table Field options
        var tableOptions = new List<TableOptionsModel>();
        tableOptions.Add(new TableOptionsModel()
            { Field = "deptName"  , Header = await _localizationService.GetResourceAsync("account.dept.fields.deptName"), FieldType = "text"});

        tableOptions.Add(new TableOptionsModel()
            { Field = "parentDeptName"  , Header = await _localizationService.GetResourceAsync("account.dept.fields.parentDeptName"), FieldType = "text"});

        preModel.HeaderData = tableOptions;

        return preModel;
    }
    public virtual async Task<DeptPagedListModel> PrepareDeptPagedListModelAsync(
        DeptPagedListModel model, IPagedList<Dept> deptPagedList)
    {
        //prepare grid model
        model.DataSource = await deptPagedList.SelectAwait(async dept =>
        {
            var id = dept.Id;
            var deptName = dept.DeptName;
            // A ParentDeptId of 0 means no parent and shows "-"; otherwise the parent is fetched,
            // and the null-conditional yields null when no department has that id. This costs one
            // service call per row.
            var parentDeptName = dept.ParentDeptId == 0?"-" :await _deptService.GetEntityByIdAsync(dept.ParentDeptId).GetAsync(m => m?.DeptName);

            return new { id, deptName, parentDeptName };
        }).ToListAsync();
        // Copies the paging data from the source list onto the model after the rows are built.
        model.LoadPagedList(deptPagedList);

        return model;
    }

    #endregion

    #region Utilities
    /// <summary>
    /// Builds the options for the parent-department drop-down, always starting with a "-" entry
    /// whose value is "0", the same value the grid treats as having no parent.
    /// </summary>
    private async Task<IList<SelectListItem>> PrepareParentDeptListAsync(int deptId = 0)
    {
        // Requests every department from the service so all of them can be offered as parents.
        var depts = await _deptService.GetPagedListAsync(0, 0, int.MaxValue, false);

        // prepare available department list

        var deptList = new List<SelectListItem> { new SelectListItem { Text = "-", Value = "0" } };

        foreach (var dept in depts)
        {
            // Skips only the department being edited; with the default deptId of 0, every
            // department is listed.
            if (dept.Id != deptId)
            {
                deptList.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedAsync(dept, m => m.DeptName, returnDefaultValue: true),
                    Value = dept.Id.ToString()
                });
            }
        }

        return deptList;
    }
    #endregion
}
