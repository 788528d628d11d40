/*
 * Returns suppliers that match a search text as dropdown items, taken from a single fixed page of
 * the supplier service's paged query.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Linq;
using System.Threading.Tasks;
namespace Ellevik.Api.Controllers.Suppliers;

[Route("api/suppliers/[controller]")]
public class SupplierFilterController : BaseAuthorizeController
{
    private readonly ISupplierService _supplierService;

    public SupplierFilterController(ISupplierService supplierService)
    {
        _supplierService = supplierService;
    }

    [HttpGet]
    public async Task<IActionResult> Get(string searchText = "")
    {
        // Passes page index 0 and page size 20; the caller cannot supply paging arguments.
        var suppliers = await _supplierService.GetPagedListAsync(searchText, 0, 20);

        // Text is the stored SupplierName, not localized as in SupplierController.Filter; Value is
        // the Gid in "N" format.
        var list = suppliers.Select(sp => new SelectListItem
        {
            Text = sp.SupplierName,
            Value = sp.Gid.ToString("N")
        });

        return Json(list);
    }
}
