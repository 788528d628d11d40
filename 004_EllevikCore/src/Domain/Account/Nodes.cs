using System.Collections.Generic;

namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 用户模块权限节点
/// </summary>
public partial class Nodes
{
    /// <summary>
    /// 模块标识
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 模块名称
    /// </summary>
    public string ModuleName { get; set; }

    /// <summary>
    /// 模块系统名称
    /// </summary>
    public string ModuleSystemName { get; set; }

    /// <summary>
    /// 链接地址
    /// </summary>
    public string TargetUrl { get; set; }

    /// <summary>
    /// 图标
    /// </summary>
    public string IconName { get; set; }

    /// <summary>
    /// 读权限
    /// </summary>
    public bool ReadAccess { get; set; }

    /// <summary>
    /// 增加权限
    /// </summary>
    public bool AddAccess { get; set; }

    /// <summary>
    /// 修改权限
    /// </summary>
    public bool EditAccess { get; set; }

    /// <summary>
    /// 删除权限
    /// </summary>
    public bool DeleteAccess { get; set; }

    /// <summary>
    /// 查看列表权限
    /// </summary>
    public bool ViewListAccess { get; set; }

    /// <summary>
    /// 子节点
    /// </summary>
    public List<Nodes> NodeList { get; set; }
}
