namespace Ellevik.Api.Models.Auth;

/// <summary>
/// Represents a mobile model
/// </summary>
public record MobileLoginModel
{
    /// <summary>
    /// Gets or sets the mobile
    /// </summary>
    public string Mobile { get; set; }

    /// <summary>
    /// Gets or sets the validate code
    /// </summary>
    public string ValidateCode { get; set; }
}
