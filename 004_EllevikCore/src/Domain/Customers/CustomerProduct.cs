using System;

namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 客户产品
/// </summary>
public partial class CustomerProduct : BaseEntity
{
    /// <summary>
    /// 客户标识
    /// </summary>
    public int CustomerId { get; set; }

    /// <summary>
    /// 产品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 供应商标识
    /// </summary>
    public int SupplierId { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public decimal Quantity { get; set; }

    /// <summary>
    /// 客户产品状态标识
    /// </summary>
    public int CustomerProductStatusId { get; set; }

    /// <summary>
    /// 客户产品状态
    /// </summary>
    public CustomerProductStatus CustomerProductStatus
    {
        get => (CustomerProductStatus)CustomerProductStatusId;
        set => CustomerProductStatusId = (int)value;
    }

    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    /// 是否删除
    /// </summary>
    public bool Deleted { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedUtc { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    public DateTime ModifiedUtc { get; set; }
}
