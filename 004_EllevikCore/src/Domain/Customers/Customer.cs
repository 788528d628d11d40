using System;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 客户
/// </summary>
public partial class Customer : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 客户名称
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// 客户编号
    /// </summary>
    public string CustomerNo { get; set; }

    /// <summary>
    /// 地址
    /// </summary>
    public string Address { get; set; }

    /// <summary>
    /// 余额
    /// </summary>
    public decimal Balance { get; set; }

    /// <summary>
    /// 定金
    /// </summary>
    public decimal FixedDepositMoney { get; set; }

    /// <summary>
    /// 业务员标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 国家标识
    /// </summary>
    public int CountryId { get; set; }

    /// <summary>
    /// 省份标识
    /// </summary>
    public int StateProvinceId { get; set; }

    /// <summary>
    /// 城市标识
    /// </summary>
    public int CityId { get; set; }

    /// <summary>
    /// 区域标识
    /// </summary>
    public int CityAreaId { get; set; }

    /// <summary>
    /// 是否受保护
    /// </summary>
    public bool Protected { get; set; }

    /// <summary>
    /// 是否有效
    /// </summary>
    public bool Active { get; set; }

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
