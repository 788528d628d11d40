using System.ComponentModel;

namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 贸易条款
/// </summary>
public enum TradeTerms
{
    /// <summary>
    /// 工厂交货
    /// </summary>
    [Description("工厂交货")]
    EXW = 1,

    /// <summary>
    /// 货交承运人
    /// </summary>
    [Description("货交承运人")]
    FCA = 2,

    /// <summary>
    /// 船边交货
    /// </summary>
    [Description("船边交货")]
    FAS = 3,

    /// <summary>
    /// 船上交货
    /// </summary>
    [Description("船上交货")]
    FOB = 4,

    /// <summary>
    /// 成本加运费
    /// </summary>
    [Description("成本加运费")]
    CFR = 5,

    /// <summary>
    /// 成本、保险费加运费
    /// </summary>
    [Description("成本、保险费加运费")]
    CIF = 6,

    /// <summary>
    /// 运费付至
    /// </summary>
    [Description("运费付至")]
    CPT = 7,

    /// <summary>
    /// 运费、保险费付至
    /// </summary>
    [Description("运费、保险费付至")]
    CIP = 8,

    /// <summary>
    /// 目的地交货
    /// </summary>
    [Description("目的地交货")]
    DAP = 9,

    /// <summary>
    /// 卸货地交货
    /// </summary>
    [Description("卸货地交货")]
    DPU = 10,

    /// <summary>
    /// 完税后交货
    /// </summary>
    [Description("完税后交货")]
    DDP = 11,
}
