using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 模块
/// </summary>
public partial class Module : BaseEntity, ILocalizedEntity
{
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
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 模块用途标识
    /// </summary>
    public int ModulePurposeId { get; set; }

    /// <summary>
    /// 模块用途
    /// </summary>
    public ModulePurpose ModulePurpose { get => (ModulePurpose)ModulePurposeId; set => ModulePurposeId = (int)value; }

    /// <summary>
    /// 模块类型标识
    /// </summary>
    public int ModuleTypeId { get; set; }

    /// <summary>
    /// 模块类型
    /// </summary>
    public ModuleType ModuleType { get => (ModuleType)ModuleTypeId; set => ModuleTypeId = (int)value; }

    /// <summary>
    /// 父模块标识（0 为顶级）
    /// </summary>
    public int ParentModuleId { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
