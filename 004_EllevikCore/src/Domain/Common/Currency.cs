namespace Ellevik.Core.Domain.Common;

/// <summary>
/// 货币
/// </summary>
public partial class Currency : BaseEntity
{
    /// <summary>
    /// 货币标识（外键列名）
    /// </summary>
    public int CurrencyId { get; set; }

    /// <summary>
    /// 货币名称
    /// </summary>
    public string CurrencyName { get; set; }

    /// <summary>
    /// 货币代码
    /// </summary>
    public string CurrencyCode { get; set; }

    /// <summary>
    /// 显示区域
    /// </summary>
    public string DisplayLocale { get; set; }

    /// <summary>
    /// 自定义格式
    /// </summary>
    public string CustomFormatting { get; set; }

    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
