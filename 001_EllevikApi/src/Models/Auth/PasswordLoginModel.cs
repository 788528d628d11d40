namespace Ellevik.Api.Models.Auth;

/// <summary>
/// Represents a password login model
/// </summary>
public record PasswordLoginModel
{
    /// <summary>
    /// Gets or sets a login name
    /// </summary>
    public string LoginName { get; set; }

    /// <summary>
    /// Gets or sets the password
    /// </summary>
    public string Password { get; set; }
}
