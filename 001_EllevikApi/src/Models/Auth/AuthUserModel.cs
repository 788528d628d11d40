namespace Ellevik.Api.Models.Auth;

/// <summary>
/// Represents an auth user model
/// </summary>
public record AuthUserModel
{
    /// <summary>
    /// Gets or sets a user guid
    /// </summary>
    public string UserinfoGuid { get; set; } = null;

    /// <summary>
    /// Gets or sets a realname
    /// </summary>
    public string Realname { get; set; }

    /// <summary>
    /// Gets or sets a dept name
    /// </summary>
    public string DeptName { get; set; }

    /// <summary>
    /// Gets or sets a avatar
    /// </summary>
    public string Avatar { get; set; }


    /// <summary>
    /// Gets if re-login required
    /// </summary>
    public bool RequireReLogin { get; set; }

    /// <summary>
    /// Gets the timestamp
    /// </summary>
    public long TimeStamp { get; set; }
}
