/*
 * A plain holder of the store's name and other site strings, with no base type or defaults.
 */
namespace Ellevik.Api.Areas.Site.Models;

public class StoreSiteModel
{
    public string StoreName { get; set; }

    public string Log { get; set; }

    public string Lang { get; set; }

    public string ICP { get; set; }

    public string Address { get; set; }
}
