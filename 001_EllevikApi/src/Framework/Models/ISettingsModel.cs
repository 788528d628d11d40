namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 设置模型标记接口
/// </summary>
public partial interface ISettingsModel
{
}
