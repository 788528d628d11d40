namespace Ellevik.Core.Domain.Common;

/// <summary>
/// 报表用产品类别（值为产品类别标识；汽车电池为 1，其余取值为占位，按实际类别标识调整）
/// </summary>
public enum ProductCategoryEnum
{
    /// <summary>
    /// 汽车电池
    /// </summary>
    Carbattery = 1,

    /// <summary>
    /// 新能源（内销）
    /// </summary>
    Newenergy = 2,

    /// <summary>
    /// 锂电池（内销）
    /// </summary>
    Lithiumbattery = 6,

    /// <summary>
    /// 新能源（外销）
    /// </summary>
    Externalnewenergy = 7,

    /// <summary>
    /// 锂电池（外销）
    /// </summary>
    Externallithiumbattery = 8
}
