using Ellevik.Api.Framework.Models;
namespace Ellevik.Api.Models.Shipments;
/// <summary>
/// 物流产品列表实体模型
/// </summary>
public record LogisticsContainerProductListModel : BaseEllevikModel
{
    /// <summary>
    /// Ensures ParaInfo is never null on a new instance, so callers can add configuration entries
    /// without a null check.
    /// </summary>
    public LogisticsContainerProductListModel()
    {
        // Starts empty. Values are untyped objects, so whoever fills the dictionary decides what
        // each entry holds. The setter can still replace it with null.
        this.ParaInfo = new Dictionary<string, object>();
    }
    /// <summary>
    /// 物流产品Id
    /// </summary>
    public int OrderProductId { get; set; }
    /// <summary>
    /// 物流产品编号
    /// </summary>
    public string ProductNo { get; set; }
    /// <summary>
    /// 物流产品名称
    /// </summary>
    public string ProductName { get; set; }
    /// <summary>
    /// 物流产品类别
    /// </summary>
    public string CategoryName { get; set; }
    /// <summary>
    /// 物流产品型号
    /// </summary>
    public string Product_model { get; set; }
    /// <summary>
    /// 品牌名称
    /// </summary>
    public string BrandName { get; set; }
    /// <summary>
    /// 外壳配置
    /// </summary>
    public string Shellconfig { get; set; }
    /// <summary>
    /// 极柱方向
    /// </summary>
    public string Product_pole_direction { get; set; }
    /// <summary>
    /// 正板配置
    /// </summary>
    public string Product_positive_plate { get; set; }
    /// <summary>
    /// 重量
    /// </summary>
    public decimal Weight { get; set; }
    /// <summary>
    /// 重量
    /// </summary>
    public string WeightSku { get; set; }
    /// <summary>
    /// 销售数量
    /// </summary>
    public decimal SalesQuantity { get; set; }
    /// <summary>
    /// 已出货数量
    /// </summary>
    public decimal ShippedQuantity { get; set; }
    /// <summary>
    /// 数量
    /// </summary>
    public decimal Quantity { get; set; }
    /// <summary>
    /// 已出货金额数量
    /// </summary>
    public decimal ShippedAmountQuantity { get; set; }
    /// <summary>
    /// Sku单位
    /// </summary>
    public string Sku { get; set; }
    /// <summary>
    /// 配置参数
    /// </summary>
    public Dictionary<string, object> ParaInfo { get; set; }
}
