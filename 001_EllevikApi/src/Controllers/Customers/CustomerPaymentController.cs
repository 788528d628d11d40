/*
 * Lists a customer's receivable current-account entries as a paged, searchable list, newest first.
 * The optional customer GUID is turned into an internal id, and that id goes to
 * ICurrentAccountService together with the search text and paging. The factory then shapes the
 * result as a contract income list model.
 */
using Ellevik.Api.Factories.Finance;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Finance;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Finance;
using Ellevik.Services.Customers;
using Ellevik.Services.Finance;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Customers;

/// <summary>
/// 客户收入账API
/// </summary>
[Route("api/customers/customerpayment")]
public class CustomerPaymentController : BaseAuthorizeController
{
    #region fields

    private readonly ICurrentAccountService _currentAccountService;
    private readonly ICustomerService _customerService;
    private readonly ICurrentAccountModelFactory _currentAccountModelFactory;

    #endregion

    #region ctor

    public CustomerPaymentController(
        ICurrentAccountService currentAccountService,
        ICustomerService customerService,
        ICurrentAccountModelFactory currentAccountModelFactory)
    {
        this._currentAccountService = currentAccountService;
        this._customerService = customerService;
        this._currentAccountModelFactory = currentAccountModelFactory;
    }
    #endregion

    #region method

    [HttpGet("list")]
    public async Task<IActionResult> GetList(string customerGid = "", string searchText = "", int page = 1, int pageSize = 0)
    {
        var model = new ContractIncomePagedListModel() { Page = page, PageSize = pageSize };
        // An empty or unknown customerGid leaves the id as 0, because a missing customer gives
        // null and the ?? operator supplies 0.
        var customerId = (await _customerService.GetCustomerByGuidAsync(customerGid.ToGuid()))?.Id ?? 0;

        // Only entries of type Receivable are requested, sorted by creation time in descending
        // order.
        var listAll = await _currentAccountService.GetPagedListAsync(status: CurrentAccountType.Receivable, customerId: customerId, sortType: SortType.CreatedOnDesc
            , searchText: searchText, pageIndex: model.PageIndex, pageSize: model.PageSize);
        model = await _currentAccountModelFactory.PrepareContractIncomePagedListModelAsync(model, listAll);

        return Json(model);
    }
    #endregion
}
