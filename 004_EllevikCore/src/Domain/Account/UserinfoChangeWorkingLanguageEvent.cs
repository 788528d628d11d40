namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 用户切换工作语言事件
/// </summary>
public partial class UserinfoChangeWorkingLanguageEvent
{
    /// <summary>
    /// 用户
    /// </summary>
    public Userinfo Userinfo { get; set; }
}
