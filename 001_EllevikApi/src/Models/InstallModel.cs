/*
 * Holds the values an install request submits: an admin email and password with a confirmation
 * copy, a country id, a data provider id and a sample-data flag. Database access is given either
 * as separate server, database, authentication and login fields or as one connection string. Most
 * properties carry a LocaleDisplayName resource key for their label. The record holds no logic or
 * checks of its own.
 */
using FluentValidation;
using Ellevik.Api.Framework.Validators;
using Ellevik.Core.Localization;

namespace Ellevik.Api.Models;

/// <summary>
/// Represents the install model
/// </summary>
public record InstallModel
{
    #region Properties

    [LocaleDisplayName("Admin.Configuration.AdminEmail")]
    public string AdminEmail { get; set; }

    [LocaleDisplayName("Admin.Configuration.AdminPassword")]
    public string AdminPassword { get; set; }

    [LocaleDisplayName("Admin.Configuration.ConfirmPassword")]
    public string ConfirmPassword { get; set; }

    [LocaleDisplayName("Admin.Configuration.Country")]
    public int CountryId { get; set; }

    /// <summary>
    /// Unlike its neighbours, this property has no display-name key.
    /// </summary>
    public int DataProviderId { get; set; }

    [LocaleDisplayName("Admin.Configuration.SelectSampleData")]
    public bool SampleData { get; set; }

    [LocaleDisplayName("Admin.Configuration.SQL.DatabaseCredentials")]
    public bool Database { get; set; }

    public bool ConnectionStringRaw { get; set; }

    [LocaleDisplayName("Admin.Configuration.SQL.ServerName")]
    public string ServerName { get; set; }

    [LocaleDisplayName("Admin.Configuration.SQL.DatabaseName")]
    public string DataName { get; set; }

    [LocaleDisplayName("Admin.Configuration.SQL.AuthenticationType")]
    public string Authentication { get; set; }

    [LocaleDisplayName("Admin.Configuration.SQL.Username")]
    public string SqlName { get; set; }

    [LocaleDisplayName("Admin.Configuration.SQL.Password")]
    public string SqlPassword { get; set; }

    [LocaleDisplayName("Admin.Configuration.Values.RawConnectionString")]
    public string ConnectionString { get; set; }

    /// <summary>
    /// Collation is a bool flag here, not a collation name.
    /// </summary>
    [LocaleDisplayName("Admin.Configuration.SQL.Collation")]
    public bool Collation { get; set; }

    #endregion
}
