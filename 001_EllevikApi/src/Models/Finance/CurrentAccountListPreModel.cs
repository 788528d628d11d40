using FluentValidation;
using Microsoft.AspNetCore.Mvc.Rendering;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Finance;

/// <summary>
/// 往来账户 列表 初始化即将返回数据模型
/// </summary>
public record CurrentAccountListPreModel : BaseSourceModel
{
    /// <summary>
    /// 往来账类型
    /// </summary>
    public List<SelectListItem> CurrentAccountTypeList { get; set; }

    /// <summary>
    /// 开户行
    /// </summary>
    public List<SelectListItem> BankList { get; set; }

    /// <summary>
    /// Both lists start empty, not null, so callers can add options or enumerate them right away.
    /// </summary>
    public CurrentAccountListPreModel()
    {
        CurrentAccountTypeList = new();
        BankList = new();
    }
}
