namespace Ellevik.Core.Domain.Stores;

/// <summary>
/// 可限制到站点的实体
/// </summary>
public partial interface IStoreMappingSupported
{
    /// <summary>
    /// 是否只限某些站点
    /// </summary>
    bool LimitedToStores { get; set; }
}
