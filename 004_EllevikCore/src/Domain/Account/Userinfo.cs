using System;

namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 用户信息
/// </summary>
public partial class Userinfo : BaseEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 用户编号
    /// </summary>
    public string UserinfoNo { get; set; }

    /// <summary>
    /// 真实姓名
    /// </summary>
    public string Realname { get; set; }

    /// <summary>
    /// 身份证号
    /// </summary>
    public string IdNumber { get; set; }

    /// <summary>
    /// 性别
    /// </summary>
    public string Gender { get; set; }

    /// <summary>
    /// 用户名
    /// </summary>
    public string Username { get; set; }

    /// <summary>
    /// 手机号码
    /// </summary>
    public string Mobile { get; set; }

    /// <summary>
    /// 电子邮箱
    /// </summary>
    public string Email { get; set; }

    /// <summary>
    /// 待验证的电子邮箱
    /// </summary>
    public string EmailToRevalidate { get; set; }

    /// <summary>
    /// 生日
    /// </summary>
    public string Birthday { get; set; }

    /// <summary>
    /// 语言标识
    /// </summary>
    public int LanguageId { get; set; }

    /// <summary>
    /// 管理员备注
    /// </summary>
    public string AdminComment { get; set; }

    /// <summary>
    /// 系统名称
    /// </summary>
    public string SystemName { get; set; }

    /// <summary>
    /// 最后登录 IP
    /// </summary>
    public string LastIpAddress { get; set; }

    /// <summary>
    /// 站点标识
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// 部门标识
    /// </summary>
    public int DeptId { get; set; }

    /// <summary>
    /// 头像图片标识
    /// </summary>
    public int PictureId { get; set; }

    /// <summary>
    /// 是否管理员
    /// </summary>
    public bool IsAdmin { get; set; }

    /// <summary>
    /// 是否系统账号
    /// </summary>
    public bool IsSystemAccount { get; set; }

    /// <summary>
    /// 是否需要重新登录
    /// </summary>
    public bool RequireReLogin { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// 是否已删除
    /// </summary>
    public bool Deleted { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }

    /// <summary>
    /// 最后活动时间（UTC）
    /// </summary>
    public DateTime LastActivityDateUtc { get; set; }

    /// <summary>
    /// 最后登录时间（UTC）
    /// </summary>
    public DateTime? LastLoginDateUtc { get; set; }
}
