namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 模型基类
/// </summary>
public partial record BaseEllevikModel
{
}
