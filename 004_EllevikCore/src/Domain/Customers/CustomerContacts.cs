using System;

namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 客户联系人
/// </summary>
public partial class CustomerContacts : BaseEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 联系人姓名
    /// </summary>
    public string CustomerContactsName { get; set; }

    /// <summary>
    /// 性别
    /// </summary>
    public string Gender { get; set; }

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
    /// 邮箱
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
    /// 客户标识
    /// </summary>
    public int CustomerId { get; set; }

    /// <summary>
    /// 部门
    /// </summary>
    public string DeptName { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 是否有效
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedUtc { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    public DateTime ModifiedUtc { get; set; }
}
