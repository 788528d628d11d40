namespace Ellevik.Core.Domain.Finance;

/// <summary>
/// 资金流水类型
/// </summary>
public partial class CurrentAccountType : BaseEntity
{
    /// <summary>
    /// 类型名称
    /// </summary>
    public string CurrentAccountTypeName { get; set; }

    /// <summary>
    /// 是否收入
    /// </summary>
    public bool IsAccountIncome { get; set; }

    /// <summary>
    /// 收支类型
    /// </summary>
    public int IncomeExpenditureTypeId { get; set; }

    /// <summary>
    /// 是否计入回款
    /// </summary>
    public bool ReturnProduction { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// 排序
    /// </summary>
    public int DisplayOrder { get; set; }

    /// <summary>
    /// 贷方（收入）
    /// </summary>
    public const int Credit = 1;

    /// <summary>
    /// 借方（支出）
    /// </summary>
    public const int Debit = 2;

    /// <summary>
    /// 流水列表筛选：全部
    /// </summary>
    public const int ALL = 0;

    /// <summary>
    /// 流水列表筛选：已领用到款
    /// </summary>
    public const int Receivable = 2;
}
