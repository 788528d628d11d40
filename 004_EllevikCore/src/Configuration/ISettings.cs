namespace Ellevik.Core.Configuration;

/// <summary>
/// 设置类标记接口
/// </summary>
public partial interface ISettings
{
}
