using Ellevik.Core.Configuration;

namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品设置
/// </summary>
public partial class ProductSettings : ISettings
{
    /// <summary>
    /// 是否允许库存低于0
    /// </summary>
    public bool AllowStockMinus { get; set; }
}
