using System;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Suppliers;

/// <summary>
/// 供应商
/// </summary>
public partial class Supplier : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 供应商名称
    /// </summary>
    public string SupplierName { get; set; }

    /// <summary>
    /// 供应商编号
    /// </summary>
    public string SupplierNo { get; set; }

    /// <summary>
    /// 地址
    /// </summary>
    public string Address { get; set; }

    /// <summary>
    /// 创建人标识
    /// </summary>
    public int UserinfoId { get; set; }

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
    /// 是否自产
    /// </summary>
    public bool SelfProduced { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// 是否删除
    /// </summary>
    public bool Deleted { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }

    /// <summary>
    /// 修改时间（UTC）
    /// </summary>
    public DateTime ModifiedUtc { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
