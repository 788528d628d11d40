namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 库存类别（值为产品类别标识，名称为类别系统名称）
/// </summary>
public enum StockCategory
{
    /// <summary>
    /// 汽车电池
    /// </summary>
    CarBattery = 1,

    /// <summary>
    /// 新能源
    /// </summary>
    NewEnergy = 2,

    /// <summary>
    /// 铅酸电池
    /// </summary>
    LeadAcidBattery = 3,

    /// <summary>
    /// 特殊材料
    /// </summary>
    Specialmaterial = 4,

    /// <summary>
    /// cd
    /// </summary>
    cd = 5
}
