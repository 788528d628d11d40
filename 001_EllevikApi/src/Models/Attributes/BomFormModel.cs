namespace Ellevik.Api.Models.Attributes;

/// <summary>
/// Represents a bom form model
/// </summary>
public class BomFormModel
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
    [Microsoft.AspNetCore.Mvc.ModelBinder(typeof(Ellevik.Api.Framework.Mvc.ModelBinding.FormValueModelBinder))]
    public object Value { get; set; }

    /// <summary>
    /// Gets or sets a product category bom id
    /// </summary>
    public int ProductCategoryBomId { get; set; }

    /// <summary>
    /// Gets or sets a product gid
    /// </summary>
    public string ProductGid { get; set; }

    /// <summary>
    /// Gets or sets an is required
    /// </summary>
    public bool IsRequired { get; set; }

    /// <summary>
    /// Gets or sets a number
    /// </summary>
    public decimal Number { get; set; }

    /// <summary>
    /// Gets or sets an switch product category bom key
    /// </summary>
    public string SwitchProductCategoryBomKey { get; set; }

    /// <summary>
    /// Gets or sets an control type
    /// </summary>
    public string ControlType { get; set; }

    /// <summary>
    /// Gets or sets an basic config
    /// </summary>
    public bool BasicConfig { get; set; }
}
