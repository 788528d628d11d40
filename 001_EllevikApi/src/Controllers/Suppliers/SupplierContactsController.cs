/*
 * Exposes create, read, update, delete and paged listing of supplier contacts over HTTP, turning
 * string GUIDs into Guid values with ToGuid before calling the services. Read, create and list
 * first resolve the owning supplier and return NotFound when it is missing, while update and
 * delete look up only the contact itself. Create and update map between SupplierContactsModel and
 * the SupplierContacts entity and set the UTC timestamps here before passing the entity to
 * ISupplierContactsService. Listing passes the service's page to ISupplierModelFactory, which
 * builds the response model.
 */
using System.Threading.Tasks;
using Ellevik.Api.Factories.Suppliers;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Suppliers;

/// <summary>
/// 供应商联系人
/// </summary>
[Route("api/suppliers/suppliercontacts")]
public class SupplierContactsController : BaseAuthorizeController
{
    #region Fields

    /// <summary>
    /// Resolves the owning supplier by GUID. Its Id becomes a new contact's SupplierId and the
    /// filter for the contact list.
    /// </summary>
    private readonly ISupplierService _supplierService;
    private readonly ISupplierContactsService _supplierContactsService;
    private readonly ISupplierModelFactory _supplierModelFactory;
    #endregion

    #region Ctor

    public SupplierContactsController(ISupplierService supplierService,
        ISupplierContactsService supplierContactsService,
        ISupplierModelFactory supplierModelFactory)
    {
        _supplierService = supplierService;
        _supplierContactsService = supplierContactsService;
        _supplierModelFactory = supplierModelFactory;
    }

    #endregion

    #region Api

    /// <summary>
    /// 获取单个联系人明细
    /// </summary>
    /// <param name="gid"></param>
    /// <param name="supplierGid"></param>
    /// <returns></returns>
    [HttpGet("{gid}")]
    public async Task<IActionResult> Get(string gid, string supplierGid = "")
    {
        // The supplier must resolve even for a read. An unresolvable supplierGid returns NotFound
        // before the contact is looked up.
        var supplier = await _supplierService.GetSupplierByGuidAsync(supplierGid.ToGuid());
        if (supplier == null)
        {
            return await ErrorAsync(ResponseCode.NotFound, "");
        }

        var supplierContacts = await _supplierContactsService.GetEntityByGuidAsync(gid.ToGuid());
        // When no contact is found, the literal gid "create", in any letter case, is let through,
        // so this endpoint also serves a blank form for a new contact. Any other unmatched gid
        // returns NotFound.
        if (supplierContacts == null && !gid.ToLower().Equals("create"))
        {
            return await ErrorAsync(ResponseCode.NotFound, "");
        }

        var model = new SupplierContactsModel();

        // A new contact starts as active, and an existing one is mapped as a whole from the
        // entity.
        if (supplierContacts == null)
        {
            model.Active = true;
        }
        else
        {
            model = supplierContacts.ToModel<SupplierContactsModel>();
        }

        // SupplierGid is taken from the query string rather than the entity, so the response
        // echoes the caller's value.
        model.SupplierGid = supplierGid;
        return Json(model);
    }

    /// <summary>
    /// 新增联系人信息
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost]
    public async Task<IActionResult> Post([FromBody] SupplierContactsModel model)
    {
        var supplier = await _supplierService.GetSupplierByGuidAsync(model.SupplierGid.ToGuid());
        if (supplier == null)
        {
            return await ErrorAsync(ResponseCode.NotFound, "");
        }


        // The server assigns a fresh Gid and overwrites SupplierId with the resolved supplier's
        // Id. Any values the body carries for them do not decide the stored identity or owner.
        var entity = model.ToEntity<SupplierContacts>();
        entity.Gid = System.Guid.NewGuid();
        entity.SupplierId = supplier.Id;
        entity.ModifiedUtc = System.DateTime.UtcNow;
        entity.CreatedUtc = System.DateTime.UtcNow;
        await _supplierContactsService.InsertAsync(entity);

        return Success();
    }


    /// <summary>
    /// 更新供应商联系人信息
    /// </summary>
    /// <param name="gid"></param>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPut("{gid}")]
    public async Task<IActionResult> Put(string gid, [FromBody] SupplierContactsModel model)
    {
        var supplierContacts = await _supplierContactsService.GetEntityByGuidAsync(gid.ToGuid());
        if (supplierContacts == null)
        {
            return await ErrorAsync(ResponseCode.NotFound, "");
        }


        // Model fields are mapped onto the loaded entity and ModifiedUtc is restamped before
        // saving. The owning supplier is not resolved on this path.
        supplierContacts = model.ToEntity(supplierContacts);
        supplierContacts.ModifiedUtc = System.DateTime.UtcNow;
        await _supplierContactsService.UpdateAsync(supplierContacts);

        return Success();
    }

    /// <summary>
    /// 删除供应商联系人
    /// </summary>
    /// <param name="gid"></param>
    /// <returns></returns>
    [HttpDelete("{gid}")]
    public async Task<IActionResult> Delete(string gid)
    {
        // Deletion needs only the contact to exist and does not consult the supplier.
        var supplierContacts = await _supplierContactsService.GetEntityByGuidAsync(gid.ToGuid());
        if (supplierContacts == null)
        {
            return await ErrorAsync(ResponseCode.NotFound, "");
        }

        await _supplierContactsService.DeleteAsync(supplierContacts);
        return Success();
    }

    /// <summary>
    /// 供应商联系人列表
    /// </summary>
    /// <param name="supplierGid"></param>
    /// <param name="page"></param>
    /// <param name="pageSize"></param>
    /// <returns></returns>
    [HttpGet("list")]
    public async Task<IActionResult> GetList(string supplierGid, int page = 1, int pageSize = 0)
    {
        // Contacts are listed only under a supplier that resolves; otherwise the request returns
        // NotFound.
        var supplier = await _supplierService.GetSupplierByGuidAsync(supplierGid.ToGuid());
        if (supplier == null)
        {
            return await ErrorAsync(ResponseCode.NotFound, "");
        }

        // The service reads PageIndex and PageSize back from this model rather than from the raw
        // arguments, so the model decides how page and pageSize, which default to 1 and 0, become
        // the values the query uses.
        var model = new SupplierContactsPagedListModel()
        {
            Page = page,
            PageSize = pageSize
        };

        var suppliers =
            await _supplierContactsService.GetPagedListAsync(supplier.Id, model.PageIndex, model.PageSize, false);


        // The factory builds the response from the paged entities and replaces the model instance
        // that is serialised.
        model = await _supplierModelFactory.PrepareSupplierContactsPagedListModelAsync(
            model, suppliers);

        return Json(model);
    }
    #endregion
}
