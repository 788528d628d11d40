using System.Collections.Generic;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Finance;

/// <summary>
/// 合同拨款界面数据
/// </summary> 
public record ContractAllotmentMoneyModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 客商账号
    /// </summary>
    public string CurrentAccountGid { get; set; }

    /// <summary>
    /// 客商名称
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// 币种
    /// </summary>
    public string CurrencyCode { get; set; }

    /// <summary>
    /// 款项
    /// </summary>
    public decimal Money { get; set; }

    /// <summary>
    /// 可用余额
    /// </summary>
    public decimal AllotmentBalance { get; set; }

    /// <summary>
    /// 拨款完成
    /// </summary>
    public bool CompleteAllotment { get; set; }

    /// <summary>
    /// 拨款的合同
    /// </summary>
    public IEnumerable<AllotmentContractModel> AllotmentContractList { get; set; }

    /// <summary>
    /// 客商的合同列表
    /// </summary>
    public IEnumerable<AllotmentContractModel> ContractCurrentAccountList { get; set; }
}
