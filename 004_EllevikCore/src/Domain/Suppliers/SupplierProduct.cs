namespace Ellevik.Core.Domain.Suppliers;

/// <summary>
/// 供应商产品
/// </summary>
public partial class SupplierProduct : BaseEntity
{
    /// <summary>
    /// 供应商标识
    /// </summary>
    public int SupplierId { get; set; }

    /// <summary>
    /// 产品标识
    /// </summary>
    public int ProductId { get; set; }
}
