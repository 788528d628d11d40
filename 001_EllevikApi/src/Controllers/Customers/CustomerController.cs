/*
 * Serves the customer endpoints: fetch, create, update and delete by GUID, list headers, paged
 * lists, a detail view and a short lookup for selection lists. Each action finds the customer
 * through ICustomerService by the GUID string in the route or query, converted with ToGuid. It
 * then either gives the entity to ICustomerModelFactory to build the JSON response or writes
 * changes back. Create and update both save per-language name and description through
 * UpdateLocalesAsync, then store each entry of model.Attributes as a generic attribute on the
 * saved customer. Failures go out through ErrorAsync with a response code and a localization key
 * or empty text.
 */
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Customers;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Security;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Customers;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;
using Ellevik.Services.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using Ellevik.Api.Factories.Customers;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;


namespace Ellevik.Api.Controllers.Customers;

/// <summary>
/// 客户API
/// </summary>
[Route("api/customers/[controller]")]
public class CustomerController : BaseAuthorizeController
{
    #region fields

    private readonly ICustomerService _customerService;
    private readonly ICustomerAttributeService _customerAttributeService;
    private readonly ICustomerAttributeValueService _customerAttributeValueService;
    private readonly IDeptService _deptService;
    private readonly ILocalizedEntityService _localizedEntityService;
    private readonly ILocalizationService _localizationService;
    private readonly IGenericAttributeRecordService _genericAttributeService;
    private readonly IPermissionService _permissionService;
    /// <summary>
    /// Builds every response model that these actions return, from a fresh model plus the loaded
    /// entity or list.
    /// </summary>
    private readonly ICustomerModelFactory _customerModelFactory;
    #endregion

    #region ctor

    public CustomerController(
        ICustomerService customerService,
        ICustomerAttributeService customerAttributeService,
        ICustomerAttributeValueService customerAttributeValueService,
        IDeptService deptService,
        ILocalizedEntityService localizedEntityService, 
        ILocalizationService localizationService,
        IGenericAttributeRecordService genericAttributeService,
        IPermissionService permissionService,
        ICustomerModelFactory customerModelFactory)
    {
        this._customerService = customerService;
        this._customerAttributeService = customerAttributeService;
        this._customerAttributeValueService = customerAttributeValueService;
        this._deptService = deptService;
        this._localizedEntityService = localizedEntityService;
        this._localizationService = localizationService;
        this._genericAttributeService = genericAttributeService;
        this._permissionService = permissionService;
        this._customerModelFactory = customerModelFactory;
    }

    #endregion

    #region method

    #region CRUD

    // GET-api/customers/customer/{gid}
    [HttpGet("{gid}")]
    public async Task<IActionResult> Get(string gid)
    {
        var customer = await _customerService.GetCustomerByGuidAsync(gid.ToGuid());
        // A missing customer is an error unless the gid is "create" in any letter case (ToLower
        // makes "Create" match too). In that case a null customer is passed to the factory along
        // with a new CustomerModel.
        if (customer == null && !gid.ToLower().Equals("create"))
            return await ErrorAsync(ResponseCode.NotFound, "");

        var model = await _customerModelFactory.PrepareCustomerModelAsync(new CustomerModel(), customer);

        return Json(model);
    }

    // POST-api/customers/customer
    [HttpPost]
    public async Task<IActionResult> Post([FromBody]CustomerModel model)
    {
        // A null, empty or whitespace-only name is rejected before anything is written, using the
        // NotFound code.
        if (string.IsNullOrWhiteSpace(model.CustomerName))
            return await ErrorAsync(ResponseCode.NotFound, "");

        var customer = model.ToEntity<Customer>();
        // Any Gid mapped from the model is replaced by a new GUID, which the other routes later
        // use to find this customer.
        customer.Gid = Guid.NewGuid();
        // A customer number is generated only when the client left it empty, so a supplied number
        // is kept as given.
        if (string.IsNullOrEmpty(customer.CustomerNo))
            customer.CustomerNo = await _customerService.CreateNewCustomerNoAsync();
        // The calling user is recorded as the owner of the new customer.
        customer.UserinfoId = CurrentUserinfo.Id;
        customer.CountryId = 1;
        customer.StateProvinceId = 1;
        customer.CityId = 1;
        customer.ModifiedUtc = DateTime.UtcNow;
        customer.CreatedUtc = DateTime.UtcNow;
        // The insert has to come first, because the locales and attributes below are saved against
        // this customer entity.
        await _customerService.InsertAsync(customer);

        //locales
        await UpdateLocalesAsync(customer, model);

        //attribute
        foreach (var item in model.Attributes)
        {
            // On create, attributes are saved with key and value only; the update path also
            // resolves a matching option id.
            await _genericAttributeService.SaveAttributeAsync(customer, item.Key, item.Value);
        }
        return Success();
    }

    // PUT-api/customers/customer/{gid}
    [HttpPut("{gid}")]
    public async Task<IActionResult> Put(string gid, [FromBody]CustomerModel model)
    {
        if (string.IsNullOrWhiteSpace(model.CustomerName))
            return await ErrorAsync(ResponseCode.NotFound, "customers.customer.fields.CustomerName");

        var customer = await _customerService.GetCustomerByGuidAsync(gid.ToGuid());
        if (customer == null)
            return await ErrorAsync(ResponseCode.NotFound, "customers.Customer.Name");

        // The model is copied onto the loaded entity instead of a new one, so the stored entity is
        // the one that gets updated.
        customer = model.ToEntity(customer);
        customer.ModifiedUtc = DateTime.UtcNow;
        await _customerService.UpdateAsync(customer);

        //locales
        await UpdateLocalesAsync(customer, model);

        //attribute
        foreach (var item in model.Attributes)
        {
            var attribute = await _customerAttributeService.GetCustomerAttributeByKeyAsync(item.Key);
            var options = (await _customerAttributeValueService.GetListAsync(attribute.Id)).ToList();
            // The option id is the id of the first value whose Name equals the submitted text
            // exactly, otherwise 0. For example, options {3:"Gold", 4:"Silver"} with value
            // "Silver" give 4, and "silver" or "Bronze" give 0.
            var optionId = options != null && options.Count > 0 ? options.Find(pcav => pcav.Name.Equals(item.Value))?.Id ?? 0 : 0;
            await _genericAttributeService.SaveAttributeAsync(customer, item.Key, item.Value, optionId);
        }

        return Success();
    }

    /// <summary>
    /// Updates the localized properties of a customer
    /// </summary>
    /// <param name="customer">Customer</param>
    /// <param name="model">CustomerModel</param>
    protected virtual async Task UpdateLocalesAsync(Customer customer, CustomerModel model)
    {
        // For each locale entry, two localized values are saved: the name and the description for
        // that LanguageId. An empty Locales list writes nothing.
        foreach (var localized in model.Locales)
        {
            await _localizedEntityService.SaveLocalizedValueAsync(customer,
                x => x.CustomerName,
                localized.CustomerName,
                localized.LanguageId);

            await _localizedEntityService.SaveLocalizedValueAsync(customer,
                x => x.Description,
                localized.Description,
                localized.LanguageId);
        }
    }

    // DELETE-api/customers/customer/{gid}
    [HttpDelete("{gid}")]
    public async Task<IActionResult> Delete(string gid)
    {
        var category = await _customerService.GetCustomerByGuidAsync(gid.ToGuid());
        if (category == null)
            return await ErrorAsync(ResponseCode.NotFound, "");
        else
            await _customerService.DeleteAsync(category);

        return Success();
    }

    #endregion

    /// <summary>
    /// Get Customer List Pre Infomations
    /// </summary>
    [HttpGet("listpre")]
    public async Task<IActionResult> GetListPre(string type)
    {
        // "all" maps to status 0, and any other type is parsed as the numeric status id. Text that
        // is neither "all" nor an integer makes int.Parse throw a FormatException.
        var customerStatusId = type.Equals("all") ? 0 : int.Parse(type);
        var m = new CustomerListPreModel()
        {
            PanelHeadTitle = await _localizationService.GetLocalizedEnumAsync((CustomerStatus)customerStatusId),
            CustomerStatusId = customerStatusId
        };
        m = await _customerModelFactory.PrepareCustomerListPreModelAsync(m);

        return Json(m);
    }

    /// <summary>
    /// Get Customers List
    /// </summary>
    /// <param name="type">customer status type</param>
    /// <param name="salesId">salesId</param>
    [HttpGet("list")]
    public async Task<IActionResult> GetList(string type, int salesId = 0, string searchText = "", int page = 1, int pageSize = 0)
    {
        var model = new CustomerPagedListModel() { Page = page, PageSize = pageSize };
        var self = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo);
        // The sales user list starts as the caller's subordinates and is narrowed to one id only
        // when salesId is positive and is either the caller or one of them. With subordinates {5,
        // 7}, salesId 7 gives {7}, while salesId 9 or 0 keeps {5, 7}.
        if (salesId > 0 && (salesId == CurrentUserinfo.Id || self.Contains(salesId))) self = new[] { salesId };

        var customerStatusId = type.Equals("all") ? 0 : int.Parse(type);
        // The status, the user id set and the search text go to the service. The page index comes
        // from the model built from the page and pageSize inputs.
        var customers = await _customerService.GetPagedListAsync((CustomerStatus)customerStatusId, self, searchText, pageIndex: model.PageIndex, pageSize: model.PageSize);
        model = await _customerModelFactory.PrepareCustomerPagedListModelAsync(model, customers);

        return Json(model);
    }

    /// <summary>
    /// Get Customer detail infomation
    /// </summary>
    /// <param name="gid">customer gid</param>
    [HttpGet("detail/{gid}")]
    public async Task<IActionResult> GetDetail(string gid)
    {
        var customer = await _customerService.GetCustomerByGuidAsync(gid.ToGuid());
        if (customer == null)
            return await ErrorAsync(ResponseCode.NotFound, "customers.Customer.Name");

        var model = await _customerModelFactory.PrepareCustomerDetailModelAsync(new CustomerDetailModel(), customer);

        return Json(model);
    }
    #endregion

    #region batch

    [HttpPost("batch")]
    public async Task<IActionResult> Batch([FromBody] CustomerModel model)
    {
        await Task.Run(() => { Thread.Sleep(TimeSpan.FromSeconds(1)); });
        return Success();
    }
    #endregion

    #region filter

    [HttpGet("filter")]
    public async Task<IActionResult> Filter(string searchText = "", bool onlySelf = false)
    {
        // Checks read permission on "customer_list" before the lookup runs.
        await _permissionService.AuthorizeAsync("customer_list", PermissionType.Read);

        // With onlySelf the caller's id is passed, otherwise 0.
        var usierinfoId = onlySelf ? CurrentUserinfo.Id : 0;
        // Each customer becomes a select item showing its localized name. Its value is the GUID in
        // "N" format (32 hex digits, no hyphens).
        var list = await (await _customerService.GetListAsync(usierinfoId, searchText, 8))
            .SelectAwait(async customer => new SelectListItem()
            {
                Text = await _localizationService.GetLocalizedAsync(customer, x => x.CustomerName),
                Value = customer.Gid.ToString("N")
            }).ToListAsync();

        return Json(list);
    }
    #endregion
}
