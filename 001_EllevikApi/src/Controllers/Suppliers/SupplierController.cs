/*
 * Provides create, read, update, delete, paging, detail and lookup endpoints for suppliers, each
 * addressed by its Guid route value. Reads go through ISupplierService, and ISupplierModelFactory
 * shapes the results into response models. Writes map the incoming SupplierModel onto a Supplier
 * entity and store it. They then store its per-language name and description through
 * UpdateLocalesAsync, and its key/value attributes through the generic attribute service. Post and
 * Put both save the supplier before its locales and attributes, so those are saved against the
 * stored entity.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Factories.Suppliers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Domain.Directory;
using Ellevik.Services.Common;
using Ellevik.Services.Localization;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Models.Attributes;

namespace Ellevik.Api.Controllers.Suppliers;

[Route("api/suppliers/[controller]")]
public class SupplierController : BaseAuthorizeController
{

    private readonly ISupplierService _supplierService;
    private readonly ISupplierAttributeService _supplierAttributeService;
    private readonly ISupplierAttributeValueService _supplierAttributeValueService;
    private readonly ILocalizedEntityService _localizedEntityService;
    private readonly ILocalizationService _localizationService;
    /// <summary>
    /// Stores each key/value pair from SupplierModel.Attributes against a supplier; Put also passes
    /// the ID of the matching attribute value.
    /// </summary>
    private readonly IGenericAttributeRecordService _genericAttributeService;
    private readonly ISupplierModelFactory _supplierModelFactory;

    public SupplierController(
        ISupplierService supplierService,
        ISupplierAttributeService supplierAttributeService,
        ISupplierAttributeValueService supplierAttributeValueService,
        ILocalizedEntityService localizedEntityService,
        ILocalizationService localizationService,
        IGenericAttributeRecordService genericAttributeService,
        ISupplierModelFactory supplierModelFactory)
    {

        _supplierService = supplierService;
        _supplierAttributeService = supplierAttributeService;
        _supplierAttributeValueService = supplierAttributeValueService;
        _localizedEntityService = localizedEntityService;
        _localizationService = localizationService;
        _genericAttributeService = genericAttributeService;
        _supplierModelFactory = supplierModelFactory;
    }

    [HttpGet("{gid}")]
    public async Task<IActionResult> Get(string gid)
    {
        var supplier = await _supplierService.GetSupplierByGuidAsync(gid.ToGuid());

        // A missing supplier is an error unless gid is "create" in any letter case; then the
        // factory receives a null supplier, so the same route returns a model for a new supplier.
        if (supplier == null && !gid.ToLower().Equals("create"))
            return await ErrorAsync(ResponseCode.NotFound);

        var model = await _supplierModelFactory.PrepareSupplierModelAsync(new SupplierModel(), supplier);

        return Json(model);
    }

    [HttpPost]
    public async Task<IActionResult> Post([FromBody] SupplierModel model)
    {
        // A blank or whitespace-only name is rejected before anything is mapped or stored.
        if (string.IsNullOrWhiteSpace(model.SupplierName))
            return await ErrorAsync(ResponseCode.NotFound);

        var supplier = model.ToEntity<Supplier>();
        // The Guid is always generated here, so any Gid sent in the request body is overwritten.
        supplier.Gid = Guid.NewGuid();

        // SupplierNo is generated with the prefix "S" only when the request left it null or empty.
        if (string.IsNullOrEmpty(supplier.SupplierNo))
        {
            supplier.SupplierNo = await _supplierService.GenerateNewSupplierNoAsync("S");
        }

        // The creating user and both timestamps are set by the server, whatever the request
        // contained.
        supplier.UserinfoId = CurrentUserinfo.Id;
        supplier.ModifiedUtc = DateTime.UtcNow;
        supplier.CreatedUtc = DateTime.UtcNow;

        // Insert comes first so the locales and attributes that follow are saved for the stored
        // supplier.
        await _supplierService.InsertAsync(supplier);
        await UpdateLocalesAsync(supplier, model);

        foreach (var item in model.Attributes)
        {
            await _genericAttributeService.SaveAttributeAsync(supplier, item.Key, item.Value);
        }

        return Success();
    }

    [HttpPut("{gid}")]
    public async Task<IActionResult> Put(string gid, [FromBody] SupplierModel model)
    {
        if (string.IsNullOrWhiteSpace(model.SupplierName))
            return await ErrorAsync(ResponseCode.NotFound, "suppliers.supplier.fields.SupplierName");

        var supplier = await _supplierService.GetSupplierByGuidAsync(gid.ToGuid());

        if (supplier == null)
            return await ErrorAsync(ResponseCode.NotFound, "suppliers.Supplier.Name");

        // ToEntity(supplier) maps the request onto the loaded entity instead of creating a new
        // one, and ModifiedUtc is set afterwards so the server time replaces any value from the
        // request.
        supplier = model.ToEntity(supplier);
        supplier.ModifiedUtc = DateTime.UtcNow;
        await _supplierService.UpdateAsync(supplier);

        await UpdateLocalesAsync(supplier, model);

        foreach (var item in model.Attributes)
        {
            // Each attribute key is resolved to its definition so that its stored values can be
            // searched by name.
            var attribute = await _supplierAttributeService.GetSupplierAttributeByKeyAsync(item.Key);

            var attributeValues = (await _supplierAttributeValueService.GetListAsync(attribute.Id)).ToList();
            // An empty list skips the search; otherwise the first value whose Name equals the
            // submitted value is taken.
            var attributeValue = attributeValues.Count > 0
                ? attributeValues.Find(pcav => pcav.Name.Equals(item.Value))
                : null;

            // Example: a value "Large" that matches a stored value with Id 12 saves 12, while free
            // text with no match saves 0.
            var attributeValueId = attributeValue == null ? 0 : attributeValue.Id;
            await _genericAttributeService.SaveAttributeAsync(supplier, item.Key, item.Value, attributeValueId);
        }

        return Success();
    }

    [HttpDelete("{gid}")]
    public async Task<IActionResult> Delete(string gid)
    {
        var supplier = await _supplierService.GetSupplierByGuidAsync(gid.ToGuid());

        if (supplier == null)
        {
            return await ErrorAsync(ResponseCode.NotFound);
        }

        // The lookup before deletion makes an unknown gid return NotFound instead of reaching
        // DeleteAsync.
        await _supplierService.DeleteAsync(supplier);
        return Success();
    }

    [HttpGet("listpre")]
    public async Task<IActionResult> GetListPre()
    {
        // The pre-list model is prepared from an empty SupplierListPreModel and takes no query
        // parameters.
        var model = await _supplierModelFactory.PrepareSupplierListPreModelAsync(new SupplierListPreModel());

        return Json(model);
    }

    [HttpGet("list")]
    public async Task<IActionResult> GetList(string searchText = "", int page = 1, int pageSize = 0)
    {
        var model = new SupplierPagedListModel
        {
            Page = page,
            PageSize = pageSize
        };

        // Paging uses the model's PageIndex, read after Page and PageSize are set, instead of the
        // raw page argument.
        var ssupplierPagedList = await _supplierService.GetPagedListAsync(searchText, model.PageIndex, model.PageSize);

        model = await _supplierModelFactory.PrepareSupplierPagedListModelAsync(model, ssupplierPagedList);

        return Json(model);
    }

    [HttpGet("detail/{gid}")]
    public async Task<IActionResult> GetDetail(string gid)
    {
        var supplier = await _supplierService.GetSupplierByGuidAsync(gid.ToGuid());

        if (supplier == null)
        {
            return await ErrorAsync(ResponseCode.NotFound, "suppliers.Supplier.Name");
        }

        var model = await _supplierModelFactory.PrepareSupplierDetailModelAsync(new SupplierDetailModel(), supplier);

        return Json(model);
    }

    [HttpPost]
    [Route("batch")]
    public async Task<IActionResult> Batch([FromBody] SupplierModel model)
    {
        await Task.Run(() => { System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1)); });

        return Success();
    }

    [HttpGet("filter")]
    public async Task<IActionResult> Filter(string searchText = "")
    {
        // Each matched supplier becomes a dropdown item whose text is its name localized by the
        // localization service and whose value is its Gid as 32 hex digits without hyphens ("N"
        // format).
        var list = await (await _supplierService.GetListAsync(searchText, 8))
                    .SelectAwait(async (supplier) => new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedAsync(supplier, x => x.SupplierName),
                        Value = supplier.Gid.ToString("N")
                    }).ToListAsync();

        return Json(list);
    }

    protected virtual async Task UpdateLocalesAsync(Supplier supplier, SupplierModel model)
    {
        // For each locale entry, the name and description are both saved for that entry's
        // LanguageId; an empty Locales list saves nothing.
        foreach (var localized in model.Locales)
        {
            await _localizedEntityService.SaveLocalizedValueAsync(supplier,
                x => x.SupplierName,
                localized.SupplierName,
                localized.LanguageId);

            await _localizedEntityService.SaveLocalizedValueAsync(supplier,
                x => x.Description,
                localized.Description,
                localized.LanguageId);
        }
    }
}
