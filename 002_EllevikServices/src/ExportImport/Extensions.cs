using System.Xml;

namespace Ellevik.Services.ExportImport;

/// <summary>
/// Represents extension
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Write string value 
    /// </summary>
    /// <param name="xmlWriter">Xml writer</param>
    /// <param name="nodeName">Node name</param>
    /// <param name="nodeValue">Node value</param>
    /// <param name="ignore">Is ignore?</param>
    /// <param name="defaulValue">Default value</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public static async Task WriteStringAsync(this XmlWriter xmlWriter, string nodeName, object nodeValue, bool ignore = false, string defaulValue = "")
    {
        // When ignore is set nothing is written, not even an empty element.
        if (ignore)
            return;
        
        // A null value falls back to defaulValue, so by default an empty element is still written;
        // other values go through ToString(), so numbers and dates follow the current culture.
        await xmlWriter.WriteElementStringAsync(null, nodeName, null, nodeValue?.ToString() ?? defaulValue);
    }

    /// <summary>
    /// Write start element async
    /// </summary>
    /// <param name="xmlWriter">Xml writer</param>
    /// <param name="nodeName">Node name</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public static async Task WriteStartElementAsync(this XmlWriter xmlWriter, string nodeName)
    {
        // The caller must close this element with WriteEndElementAsync before the document is
        // finished.
        await xmlWriter.WriteStartElementAsync(null, nodeName, null);
    }

    /// <summary>
    /// Write attribute string async
    /// </summary>
    /// <param name="xmlWriter">Xml writer</param>
    /// <param name="nodeName">Node name</param>
    /// <param name="nodeValue">Node value</param>
    /// <param name="defaulValue">Default value</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public static async Task WriteAttributeStringAsync(this XmlWriter xmlWriter, string nodeName, object nodeValue, string defaulValue = "")
    {
        // XmlWriter accepts an attribute only right after a start element, before any content; a
        // null value writes defaulValue.
        await xmlWriter.WriteAttributeStringAsync(null, nodeName, null, nodeValue?.ToString() ?? defaulValue);
    }

    /// <summary>
    /// Write element string async
    /// </summary>
    /// <param name="xmlWriter">Xml writer</param>
    /// <param name="nodeName">Node name</param>
    /// <param name="nodeValue">Node value</param>
    /// <param name="defaulValue">Default value</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public static async Task WriteElementStringAsync(this XmlWriter xmlWriter, string nodeName, object nodeValue, string defaulValue = "")
    {
        // Same fallback as WriteStringAsync but with no ignore switch, so the element is always
        // written.
        await xmlWriter.WriteElementStringAsync(null, nodeName, null, nodeValue?.ToString() ?? defaulValue);
    }
}
