/*
 * Record adding a single panel head title string to BaseSourceModel.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.NewsCenter;

public record NewsCategoryListPreModel : BaseSourceModel
{
    public string PanelHeadTitle { get; set; }
}
