/*
 * Holds one product's catalog and pricing fields as strings, plus a parameter dictionary and a BOM
 * list of ProductParaModel entries.
 */
using Ellevik.Api.Models.Common;

namespace Ellevik.Api.Models.Products;

public record ProductItemModel
{

    /// <summary>
    /// Both collections start empty, so readers can add or enumerate without a null check unless a
    /// caller later assigns null.
    /// </summary>
    public ProductItemModel()
    {
        ParaInfo = new Dictionary<string, object>();
        ProductParaModelBomList = new List<ProductParaModel>();
    }

    public string ProductGuid { get; set; }

    public string CategoryName { get; set; }

    public string ProductNo { get; set; }
    public string ProductName { get; set; }

    public string ProductPictureUrl { get; set; }

    public string Quantity { get; set; }
    public string Price { get; set; }

    public string ProductCost { get; set; }

    /// <summary>
    /// 参数信息/key-value
    /// </summary>
    public Dictionary<string, object> ParaInfo { get; set; }

    /// <summary>
    /// Bom
    /// </summary>
    public IList<ProductParaModel> ProductParaModelBomList { get; set; }


}
