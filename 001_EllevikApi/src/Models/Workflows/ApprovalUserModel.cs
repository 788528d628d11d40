using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Workflows;

/// <summary>
/// 审批列表数据模型
/// </summary>
public record ApprovalUserModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 用户信息gid
    /// </summary>
    public string UserinfoGuid { get; set; } 
        
    /// <summary>
    /// 真实名称
    /// </summary>
    public string Realname { get; set; }
        
    /// <summary>
    /// 手机号
    /// </summary>
    public string Mobile { get; set; }
        
    /// <summary>
    /// 图标URL
    /// </summary>
    public string PhotoUrl { get; set; }
        
    /// <summary>
    /// 部门名称
    /// </summary>
    public string DeptName { get; set; }
}
