using Ellevik.Core.Configuration;

namespace Ellevik.Core.Domain.Common;

/// <summary>
/// 通用设置
/// </summary>
public partial class CommonSettings : ISettings
{
    /// <summary>
    /// 外贸功能是否开启
    /// </summary>
    public bool ForeignTradeSupported { get; set; }
}
