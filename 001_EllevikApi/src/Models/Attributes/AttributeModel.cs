using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Attributes;

/// <summary>
/// Represents an attribute model
/// </summary>
public class AttributeModel
{
    /// <summary>
    /// Gets or sets an name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets an key
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// Gets or sets an value
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// Gets or sets an is required
    /// </summary>
    public bool IsRequired { get; set; }

    /// <summary>
    /// Gets or sets an switch product attribute key
    /// </summary>
    public string SwitchProductAttributeKey { get; set; }

    /// <summary>
    /// Gets or sets an switch product attribute value
    /// </summary>
    public string SwitchProductAttributeValue { get; set; }

    /// <summary>
    /// Gets or sets an switch product category bom key
    /// </summary>
    public string SwitchProductCategoryBomKey { get; set; }

    /// <summary>
    /// Gets or sets an control type
    /// </summary>
    public string ControlType { get; set; }

    /// <summary>
    /// Gets or sets an select attribute values
    /// </summary>
    public IEnumerable<SelectListItem> Values { get; set; }
}

/// <summary>
/// Represents an attribute value model
/// </summary>
public class AttributeValueModel
{
    /// <summary>
    /// Gets or sets the name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets an is preSelected
    /// </summary>
    public bool IsPreSelected { get; set; }
}
