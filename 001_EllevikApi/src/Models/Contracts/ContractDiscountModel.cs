/*
 * Holds one discount entry for a contract together with a dropdown list of discount choices.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Contracts;

public record ContractDiscountModel: BaseEllevikEntityModel
{
    public string ContractGid { get; set; }

    public int DiscountId { get; set; }
    public decimal? DiscountMoney { get; set; }
    
    public string Description { get; set; }

    public IEnumerable<SelectListItem> DiscountList { get; set; }

    public ContractDiscountModel()
    {
        // Starts the choices empty so a form can render before options are filled.
        DiscountList = [];
    }
}
