namespace Ellevik.Core.Configuration;

/// <summary>
/// 配置节标记接口
/// </summary>
public partial interface IConfig
{
}
