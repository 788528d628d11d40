using FluentValidation;
using Ellevik.Api.Framework.Models;
using System.ComponentModel.DataAnnotations;

namespace Ellevik.Api.Models.Finance;

/// <summary>
/// 货币类型 数据模型
/// </summary>
public record CurrencyModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 货币名称
    /// </summary>
    public string CurrencyName { get; set; } = null!;

    /// <summary>
    /// 单位
    /// </summary>
    public string Units { get; set; } = null!;

    /// <summary>
    /// 货币代号
    /// </summary>
    public string CurrencyCode { get; set; } = null!;

    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate { get; set; }

    /// <summary>
    /// 记账本位币
    /// </summary>
    public bool DefaultCurrency { get; set; }

    /// <summary>
    /// 上架
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
