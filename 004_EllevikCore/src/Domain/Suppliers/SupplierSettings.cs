using Ellevik.Core.Configuration;

namespace Ellevik.Core.Domain.Suppliers;

/// <summary>
/// 供应商设置
/// </summary>
public partial class SupplierSettings : ISettings
{
    /// <summary>
    /// 启用供应商编号
    /// </summary>
    public bool SupplierNoEnabled { get; set; }
}
