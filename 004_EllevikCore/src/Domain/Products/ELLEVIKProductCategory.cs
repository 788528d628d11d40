namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 固定的产品类别（值为产品类别标识）
/// </summary>
public enum ELLEVIKProductCategory
{
    /// <summary>
    /// 赠品（类别标识 5，与合同/报表中按 ProductCategoryId == 5 统计赠品成本一致）
    /// </summary>
    Gift = 5
}
