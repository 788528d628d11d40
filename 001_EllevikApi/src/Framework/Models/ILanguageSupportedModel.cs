namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 支持多语言筛选的模型标记接口
/// </summary>
public partial interface ILanguageSupportedModel
{
}
