namespace Ellevik.Core.Domain.Directory;

/// <summary>
/// 汇率
/// </summary>
public partial class ExchangeRate : BaseEntity
{
}
