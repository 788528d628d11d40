/*
 * Carries one contract attribute as a plain data record deriving from BaseEllevikEntityModel; with
 * no constructor, Name and Key stay null until set.
 */
using System.ComponentModel.DataAnnotations;
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

// ReSharper disable once CheckNamespace
namespace Ellevik.Api.Models.Configuration;

/// <summary>
/// Represents a contract attribute model
/// </summary>
public record ContractAttributeModel : BaseEllevikEntityModel
{
    #region Properties

    public string Name { get; set; }

    public string Key { get; set; }

    public bool IsRequired { get; set; }

    public bool ListShow { get; set; }

    /// <summary>
    /// Stored as a bare integer id, unchecked here.
    /// </summary>
    public int AttributeControlTypeId { get; set; }
    
    public int DisplayOrder { get; set; }

    #endregion
}
