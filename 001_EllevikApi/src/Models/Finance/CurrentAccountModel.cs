using FluentValidation;
using Microsoft.AspNetCore.Mvc.Rendering;
using Ellevik.Api.Framework.Models;
using System.ComponentModel.DataAnnotations;

namespace Ellevik.Api.Models.Finance;

/// <summary>
/// 往来账户 数据模型
/// </summary>
public record CurrentAccountModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 账户 ID
    /// </summary>
    public string Gid { get; set; } = null!;

    /// <summary>
    /// 往来账类型 ID
    /// </summary>
    public int CurrentAccountTypeId { get; set; }

    /// <summary>
    /// 开户行 ID
    /// </summary>
    public int BankId { get; set; }

    /// <summary>
    /// 明细所属币种
    /// </summary>
    public string CurrencyCode {  get; set; } = null!;

    /// <summary>
    /// 是否计入收支统计
    /// </summary>
    public bool IsAccountIncome { get; set; }

    /// <summary>
    /// 账户金额
    /// </summary>
    [DataType(DataType.Currency)]
    public decimal? Money { get; set; }

    /// <summary>
    /// 结账展示客户
    /// </summary>
    public bool PaymentCustomerDisplay { get; set; }

    /// <summary>
    /// 开户人姓名
    /// </summary>
    public string? Realname { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// 选择客户
    /// </summary>
    public SelectListItem? SelectedCustomer { get; set; }

    /// <summary>
    /// 往来账类型
    /// </summary>
    public IEnumerable<SelectListItem> CurrentAccountTypeList { get; set; }

    /// <summary>
    /// 开户行
    /// </summary>
    public IEnumerable<SelectListItem> BankList { get; set; }

    /// <summary>
    /// The option lists default to empty arrays, so a view can enumerate them without a null check.
    /// </summary>
    public CurrentAccountModel()
    {
        // Array.Empty gives a fixed-size array, so to offer choices assign a new sequence rather
        // than adding to this one.
        CurrentAccountTypeList = Array.Empty<SelectListItem>();
        BankList = Array.Empty<SelectListItem>();
    }
}
