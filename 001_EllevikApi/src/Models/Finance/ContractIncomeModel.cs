/*
 * Holds one contract income entry: account type, bank, currency, amount, customer and description,
 * plus dropdown options for account types and banks.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Finance;

public record ContractIncomeModel : BaseEllevikEntityModel
{ 
    /// <summary>
    /// Both option lists start as empty arrays, so a new model has empty rather than null lists
    /// until callers fill them.
    /// </summary>
    public ContractIncomeModel()
    {
        CurrentAccountTypeList = Array.Empty<SelectListItem>();
        BankList = Array.Empty<SelectListItem>();
    }
    public string Gid { get; set; }
    public int CurrentAccountTypeId { get; set; }
    public int BankId { get; set; }
    public string CurrencyCode { get; set; }
    public bool IsAccountIncome { get; set; }
    /// <summary>
    /// Nullable, so a missing amount stays distinct from zero.
    /// </summary>
    public decimal? Money { get; set; }
    public bool PaymentCustomerDisplay { get; set; }
    public string Realname { get; set; }
    public string Description { get; set; }
    public SelectListItem SelectedCustomer { get; set; }
    public IEnumerable<SelectListItem> CurrentAccountTypeList { get; set; }
    public IEnumerable<SelectListItem> BankList { get; set; }
} 
