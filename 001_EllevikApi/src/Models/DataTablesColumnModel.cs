namespace Ellevik.Api.Models;

/// <summary>
/// Represents datatables column model
/// </summary>
public partial class DataTablesColumnModel
{
    #region Properties

    /// <summary>
    /// Lower-case property names keep the serialized keys exactly as written.
    /// </summary>
    public string data { get; set; }

    public string title { get; set; }

    public int displayOrder { get; set; }

    #endregion
}
