/*
 * Carries a customer attribute as a record deriving from BaseEllevikEntityModel, with localized
 * entries and a SelectListItem list of control types.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

// ReSharper disable once CheckNamespace
namespace Ellevik.Api.Models.Configuration;

/// <summary>
/// Represents a customer attribute model
/// </summary>
public record CustomerAttributeModel : BaseEllevikEntityModel
{
    #region Ctor

    /// <summary>
    /// Starts Locales as an empty collection so callers can add entries without a null check;
    /// AttributeControlTypeList gets no default and stays null.
    /// </summary>
    public CustomerAttributeModel()
    {
        Locales = [];
    }

    #endregion

    #region Properties

    public string Name { get; set; }

    public string Key { get; set; }

    public bool IsRequired { get; set; }

    public bool ListDisplay { get; set; }

    public int AttributeControlTypeId { get; set; }

    public IList<AttributeLocalizedModel> Locales { get; set; }

    public IEnumerable<SelectListItem> AttributeControlTypeList { get; set; }

    #endregion
}
