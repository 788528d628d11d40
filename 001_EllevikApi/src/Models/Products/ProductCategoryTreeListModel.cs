/*
 * Describes one category node for a tree listing: boolean flags, matching string fields, a
 * DisplayOrder number, and nested child nodes.
 */
using System.Collections.Generic;

namespace Ellevik.Api.Models.Products;

public record ProductCategoryTreeListModel
{
    public string Gid { get; set; }

    public string Name { get; set; }

    public bool BrandEnable { get; set; }

    public bool SupplierEnable { get; set; }

    public bool Published { get; set; }

    /// <summary>
    /// Each Html string sits beside a bool of the same stem, and nothing here keeps the two in
    /// step.
    /// </summary>
    public string BrandEnableHtml { get; set; }

    public string SupplierEnableHtml { get; set; }

    public string PublishedHtml { get; set; }

    public int DisplayOrder { get; set; }

    /// <summary>
    /// Children hold this same record type, so the tree can nest to any depth.
    /// </summary>
    public IEnumerable<ProductCategoryTreeListModel> Children { get; set; }
}
