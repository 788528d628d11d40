namespace Ellevik.Core.Configuration;

/// <summary>
/// 通用配置
/// </summary>
public partial class CommonConfig : IConfig
{
    /// <summary>
    /// 是否使用 Autofac 作为依赖注入容器
    /// </summary>
    public bool UseAutofac { get; set; }

    /// <summary>
    /// 汇率页面地址（汇率任务读取）
    /// </summary>
    public string ExchangeRatePageUrl { get; set; } = "https://www.boc.cn/sourcedb/whpj/index.html";
}
