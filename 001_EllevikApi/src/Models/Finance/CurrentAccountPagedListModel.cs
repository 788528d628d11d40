using FluentValidation;
using Ellevik.Api.Framework.Models;
using System.ComponentModel.DataAnnotations;

namespace Ellevik.Api.Models.Finance;

/// <summary>
/// 往来账户 列表 分页数据模型
/// </summary>
public record CurrentAccountPagedListModel : BasePagedModel
{
    /// <summary>
    /// 客户名称
    /// </summary>
    public string? CustomerName { get; set; }

    /// <summary>
    /// 币种的收入合计
    /// </summary>
    public Dictionary<string, string> AmountIncome { get; set; }

    /// <summary>
    /// 币种的支出合计
    /// </summary>
    public Dictionary<string, string> AmountExpenditure { get; set; }

    /// <summary>
    /// Totals are kept per currency and start empty, so a page with no accounts yields empty
    /// dictionaries, not null.
    /// </summary>
    public CurrentAccountPagedListModel()
    {
        AmountIncome = new();
        AmountExpenditure = new();
    }
}
