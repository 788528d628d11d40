/*
 * Carries a customer attribute value as a record deriving from BaseEllevikEntityModel, holding a
 * name, a preselection flag, an integer AttributeId and localized entries.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Ellevik.Api.Framework.Models;

// ReSharper disable once CheckNamespace
namespace Ellevik.Api.Models.Configuration;

/// <summary>
/// Represents a customer attribute value model
/// </summary>    
public record CustomerAttributeValueModel : BaseEllevikEntityModel
{
    #region Ctor

    /// <summary>
    /// Initializes Locales empty so it is never null right after construction.
    /// </summary>
    public CustomerAttributeValueModel()
    {
        Locales = [];
    }

    #endregion

    #region Properties
    
    public string Name { get; set; }

    public bool IsPreSelected { get; set; }

    public int AttributeId { get; set; }

    public IList<AttributeLocalizedModel> Locales { get; set; }

    #endregion
}
