/*
 * Holds contract settings as seven boolean flags in a record that derives from BaseEllevikModel
 * and implements ISettingsModel; every flag defaults to false until assigned.
 */
using System.ComponentModel.DataAnnotations;
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;


// ReSharper disable once CheckNamespace

namespace Ellevik.Api.Models.Configuration;

/// <summary>
/// Represents a contract settings model
/// </summary>
public record ContractSettingModel : BaseEllevikModel, ISettingsModel
{
    #region Properties

    /// <summary>
    /// Being a record, instances with equal flags and equal base members compare equal.
    /// </summary>
    public bool AutoContractNoEnabled { get; set; }

    public bool SerialContractNumber { get; set; }

    public bool ContractNameEnabled { get; set; }

    public bool OrderNoPreEnabled { get; set; }

    public bool AutoTotalMoneyEnabled { get; set; }

    public bool StartDateEnabled { get; set; }

    public bool CompletionDateEnabled { get; set; }

    #endregion
}
