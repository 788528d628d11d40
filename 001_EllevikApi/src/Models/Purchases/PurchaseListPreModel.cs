/*
 * Adds a panel heading title to the shared base source model.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Purchases;

public record class PurchaseListPreModel:BaseSourceModel
{
    public string PanelHeadTitle {  get; set; }
}
