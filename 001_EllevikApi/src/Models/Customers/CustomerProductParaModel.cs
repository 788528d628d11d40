/*
 * Extends ProductParaModel with a record id, a status and its text, a brand flag, and a list of
 * BOM parameter models.
 */
using Ellevik.Api.Models.Common;

namespace Ellevik.Api.Models.Customers;

public record CustomerProductParaModel : ProductParaModel
{
    public CustomerProductParaModel()
    {
        ProductParaModelBomList = new List<ProductParaModel>();
    }
    public int Id { get; set; }

    /// <summary>
    ///     状态 1 待报价 2 报价中 3 完成报价
    /// </summary>
    public int CustomerProductStatusId { get; set; }

    /// <summary>
    /// This text is a separate property, and nothing here derives it from CustomerProductStatusId.
    /// </summary>
    public string? CustomerProductStatusText { get; set; }

    /// <summary>
    /// 客户是否开启品牌
    /// </summary>
    public bool CustomerBrand { get; set; }

    public IList<ProductParaModel> ProductParaModelBomList { get; set; }
}
