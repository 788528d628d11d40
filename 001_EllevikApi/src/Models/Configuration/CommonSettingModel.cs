using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Configuration;

/// <summary>
/// 通用配置项模型
/// </summary>
public record CommonSettingModel : BaseEllevikEntityModel, ISettingsModel
{
    /// <summary>
    /// 获取或设置删除超过这么多天的日志消息
    /// </summary>
    public int ClearLogOlderThanDays { get; set; }

    /// <summary>
    /// 外贸功能是否开启
    /// </summary>
    public bool ForeignTradeSupported { get; set; }

    /// <summary>
    /// 获取或设置列表分页，默认分页大小
    /// </summary>
    public int DefaultPageSize { get; set; }
}
