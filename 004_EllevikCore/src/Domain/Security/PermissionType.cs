namespace Ellevik.Core.Domain.Security;

/// <summary>权限类型（按位组合的权限值）</summary>
public enum PermissionType
{
    /// <summary>查看</summary>
    Read = 1,

    /// <summary>添加</summary>
    Add = 2,

    /// <summary>编辑</summary>
    Edit = 4,

    /// <summary>删除</summary>
    Delete = 8,

    /// <summary>查看全部列表</summary>
    ViewList = 16
}
