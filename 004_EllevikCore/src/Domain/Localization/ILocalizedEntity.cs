namespace Ellevik.Core.Domain.Localization;

/// <summary>
/// 可本地化的实体
/// </summary>
public partial interface ILocalizedEntity
{
}
