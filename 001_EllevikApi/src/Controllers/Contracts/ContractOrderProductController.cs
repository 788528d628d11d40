/*
 * Lists contract order products with optional type, sales, customer and search filters and paging
 * values. GetList sets up a paged model from the page values, looks up the permission node of the
 * contract module, and resolves the customer identified by customerGid.
 */
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Contracts;
using Ellevik.Services.Customers;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Contracts;

[Route("api/contracts/contractorderproduct")]
public class ContractOrderProductController : BaseAuthorizeController
{
    private readonly ICustomerService _customerService;

    public ContractOrderProductController(ICustomerService customerService)
    {
        _customerService = customerService;
    }


    [HttpGet("list")]
    public async Task<IActionResult> GetList(string type = "", int salesId = 0, string customerGid = "", string searchText = "", int page = 1,
        int pageSize = 0)
    {
        var model = new ContractPagedListModel
        {
            Page = page, PageSize = pageSize
        };
        var userId = CurrentUserinfo.Id;
        // Permission nodes are matched by module system name. The contract node may be absent, so
        // the lookup result is null-checked.
        var actionNode = Permissions.Find(m => m.ModuleSystemName == "contract");
        if (actionNode != null)
        {
            var viewListAccess = actionNode.ViewListAccess;
        }

        // customerGid is converted to a GUID before the lookup, and customerId stays null when no
        // customer matches.
        var customer = await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid());
        var customerId = customer?.Id;

        return Json(null);
    }
}
