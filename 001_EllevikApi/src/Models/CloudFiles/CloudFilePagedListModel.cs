using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.CloudFiles;

/// <summary>
/// Represents a cloud file paged list model
/// </summary>
public record CloudFilePagedListModel : BasePagedModel
{
    /// <summary>
    /// Gets or sets a cloud file list
    /// </summary>
    public dynamic? CloudFileList { get; set; }
}
