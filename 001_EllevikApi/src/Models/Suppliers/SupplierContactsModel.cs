using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Suppliers;

/// <summary>
/// 供应商联系人
/// </summary>
public record SupplierContactsModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 供应商GID
    /// </summary>
    public string SupplierGid { get; set; }

    /// <summary>
    /// 联系人姓名
    /// </summary>
    public string SupplierContactsName { get; set; }

    /// <summary>
    /// 性别
    /// </summary>
    public string Gender { get; set; }

    /// <summary>
    /// 部门
    /// </summary>
    public string DeptName { get; set; }

    /// <summary>
    /// 职务
    /// </summary>
    public string Job { get; set; }

    /// <summary>
    /// 电话
    /// </summary>
    public string Tel { get; set; }

    /// <summary>
    /// 手机
    /// </summary>
    public string Mobile { get; set; }

    /// <summary>
    /// 电子邮箱
    /// </summary>
    public string Email { get; set; }

    /// <summary>
    /// QQ
    /// </summary>
    public string QQ { get; set; }

    /// <summary>
    /// 微信
    /// </summary>
    public string Weixin { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Active { get; set; }
}
